/*
 * Turns a numeric status word into a list of alarm codes. A subclass supplies the elements through
 * GetElements, and Parse runs every element against the value, each matching element adding its
 * code. The resulting list is stored for PendingAlarms and also returned. Bit-field elements match
 * when their bit is set, while other elements match when the whole value equals their comparator;
 * creation and each match are logged to the alarms module.
 */
using System;
using System.Collections.Generic;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public abstract class FrameToEnum : IFrameToEnum
    {
        List<int> pendinAlarms;

        public IEnumerable<int> PendingAlarms
        {
            // pendinAlarms is assigned only by Parse, so Parse must run before this property is
            // read; until then AsReadOnly is called on null and throws NullReferenceException.
            get { return pendinAlarms.AsReadOnly(); }
        }

        public IEnumerable<int> AllAlarms
        {
            get
            {
                // Lists the codes of all elements regardless of any value, in GetElements order,
                // and calls GetElements afresh on each read.
                var coll = new List<int>();
                foreach (var elem in GetElements())
                    coll.Add(elem.enumElem);
                return coll.AsReadOnly();
            }
        }        

        protected abstract IEnumerable<FrameCommonElement> GetElements();        

        public IEnumerable<int> Parse(uint value)
        {
            var setPendingAlarm = new List<int>();

            // Elements are checked independently, so several can match one value, and two elements
            // with the same code add it twice.
            foreach (var element in GetElements())
                element.Parse(value, setPendingAlarm);

            // The previous pending list is replaced, not merged.
            pendinAlarms = setPendingAlarm;
            return setPendingAlarm;
        }

        /// <summary>
        /// Internal logging method
        /// </summary>        
        protected static void Log(Logger.Level level, string msg)
        {
            // Messages passed here begin with a space so they read cleanly after the "FrameToEnum"
            // prefix.
            Logger.Instance.Log(Logger.Module.Alarms, level, "FrameToEnum" + msg);
        }

        protected class FrameCommonElement
        {
            private readonly bool isBitField;
            private readonly uint comparator;
            internal readonly int enumElem;
            private readonly string name;

            public bool IsBitField
            {
                get { return isBitField; }
            }

            public uint Comparator
            {
                get { return comparator; }
            }

            public int EnumElem
            {
                get { return enumElem; }
            }

            public string Name
            {
                get { return name; }
            }

            protected FrameCommonElement(byte comparator, int enumElem, string name, bool isBitField)
            {
                this.isBitField = isBitField;

                // A uint has only bits 0-31, so a larger position is logged and rejected before
                // the mask is built.
                if (isBitField && comparator > 31)
                {
                    Log(Logger.Level.Error, string.Format(" FrameBitFieldElement->FrameBitFieldElement Error pos > 31 [ pos={0}, enumElem={1}, name={2} ]", comparator, enumElem, name));
                    throw new ArgumentException("FrameElement Error pos > 31");
                }

                try
                {
                    // For a bit field the position becomes a single-bit mask, so position 5 gives
                    // 0x20. For other elements the byte is kept as an exact value, so they can
                    // match only values 0 to 255.
                    this.comparator = isBitField
                                ? (comparator == 0 ? 1 : (1u << comparator))
                                : comparator;
                    this.enumElem = enumElem;
                    this.name = name;
                    Log(Logger.Level.Debug, string.Format(" FrameBitFieldElement->FrameBitFieldElement [ pos={0}, enumElem={1}, name={2} ]", comparator, enumElem, name));
                }
                catch (Exception e)
                {
                    Log(Logger.Level.Error, string.Format(" FrameBitFieldElement->FrameBitFieldElement [ pos={0}, enumElem={1}, name={2} ] Exception {3}", comparator, enumElem, name, e.Message));
                    throw e;
                }
            }

            /// <summary>
            /// Parse
            /// </summary>
            public void Parse(uint value, ICollection<int> alarms)
            {
                // With mask 0x20, value 0x24 matches because bit 5 is set, while value 0x04 does
                // not.
                if ((isBitField && ((value & comparator) != 0))
                    || (!isBitField && (value == comparator)))
                {
                    alarms.Add(enumElem);
                    Log(Logger.Level.Debug,
                        string.Format(" FrameBitFieldElement->Parse : Add [ enumElem={0}, name={1} ] to alarms list.",
                                      enumElem, name));
                }
            }
        }

        protected class FrameBitFieldElement : FrameCommonElement
        {
            /// <summary>
            /// Positions are bit numbers 0 to 31, counted from the least significant bit.
            /// </summary>
            public FrameBitFieldElement(byte pos, int enumElem, string name)
                : base(pos, enumElem, name, true)
            {                
            }            
        }
    }
}
