/*
 * Unsigned integer input built on IntControl: it keeps a uint upper bound of its own, hiding the
 * base maxValue and MaxValue, while the lower bound stays in the inherited int minValue. Validate,
 * ValidateMax and Format parse the text as uint, so negative, non-numeric or over-range text
 * counts as invalid. UIntFmtControl adds left zero padding to a fixed digit count.
 */
using System;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    public class UIntControl : IntControl
    {
        /// <summary>
        /// Hides the base field; base code that reads maxValue still sees its own value, not this
        /// one.
        /// </summary>
        private new uint maxValue;
        public const string MIN_VALUE = "MINVALUE";

        public new uint MaxValue => maxValue;

        public UIntControl(int size, bool dlgView = false) : base(size, false, dlgView)
        {
            InitMinMaxInt32(size);
        }

        public UIntControl(int size, uint min, uint max, bool dlgView = false) : base(size, false, dlgView)
        {
            minValue = (int)min;
            maxValue = max;
            // MaxLength is the digit count of the maximum, e.g. max 99999 gives 5.
            MaxLength = maxValue.ToString(System.Globalization.CultureInfo.InvariantCulture).Length;
        }

        public void SetMinValue(uint min)
        {
            minValue = (int)min;
        }

        protected override string ClassName()
        {
            return "UIntControl";
        }

        protected void InitMinMaxInt32(int size)
        {
            // Sizes outside 1..4 leave both bounds untouched, so this maxValue keeps its default
            // of 0.
            if (size <= 0 || size > 4)
            {
                return;
            }

            minValue = 0;
            // Size 4 uses the full uint range 4294967295; smaller sizes reuse the bound the base
            // class holds in its MaxValue.
            maxValue = size == 4 ? 4294967295 : (uint)base.MaxValue;
        }

        protected override void ProtertyChanged(string name, object value)
        {
            try
            {
                // Only the MINVALUE property name is handled; conversion failures are logged and
                // then rethrown.
                if (string.CompareOrdinal(MIN_VALUE, name) == 0)
                {
                    minValue = Utils.Utils.AsInt(value);
                }
            }
            catch (Exception exc)
            {
                Log(Logger.Level.ERROR,
                    string.Format("{0} exception {1}", ClassName() + ".ProtertyChanged", exc.Message));
                throw;
            }
        }

        protected override bool ValidateMax(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Validate(false);
            }

            try
            {
                // uint.Parse throws on text such as "-1" or "4294967296", which the catch reports
                // as invalid; empty text is treated as valid.
                uint result = uint.Parse(value);
                return Validate(result > maxValue);
            }
            catch (Exception)
            {
                return Validate(true);
            }
        }

        protected override bool Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Validate(false);
            }

            try
            {
                uint result = uint.Parse(value);
                // With min 10 and max 500, both "5" and "501" pass true to Validate(bool), marking
                // the text invalid.
                return Validate(result < minValue || result > maxValue);
            }
            catch (Exception)
            {
                return Validate(true);
            }
        }

        protected override void Format(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Value = string.Empty;
                return;
            }

            try
            {
                uint result = uint.Parse(value);
                // Rewrites the text in canonical form, e.g. "007" becomes "7"; on a parse failure
                // Value stays as typed and is flagged invalid.
                Value = result.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Validate(true);
            }
        }

        protected override long Converter(string val)
        {
            return Utils.Utils.UIntConverter(val);
        }
    }

    public class UIntFmtControl : UIntControl
    {
        private readonly int nbrDigits;

        public UIntFmtControl(int size, uint min, uint max, int nbrDigits, bool dlgView) :
            base(size, min, max, dlgView)
        {
            this.nbrDigits = nbrDigits;
        }

        protected override void Format(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Value = string.Empty;
                return;
            }

            try
            {
                uint result = uint.Parse(value);
                Value = result.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Pads on the left with zeros, e.g. nbrDigits 4 turns "7" into "0007"; values
                // already that long are kept as they are.
                while (Value.Length < nbrDigits)
                {
                    Value = "0" + Value;
                }
            }
            catch (Exception)
            {
                Validate(true);
            }
        }
    }
}
