/*
 * Base classes for configuration frames. FrameConfigReferenceBase keeps a static registry of frame
 * elements that subclasses fill through Add. Parse stores the values decoded by the subclass's
 * Parser from a received frame. GetDataParameters then turns the subclass's order ids into
 * parameters, taking them from the parsed data, from stored device data or from the registered
 * element. The nested element classes read fixed slices of a raw frame while moving a shared
 * position forward, and they turn parameter text back into bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Transformer;


namespace Galrivan.RWCybleTool.Utils.Frames
{
    public abstract class FrameConfigBase : FrameBase, IFrameConfigBase
    {
        /// <summary>
        /// Passes the frame id, header, signal strength and M-Bus flag on to FrameBase unchanged.
        /// </summary>
        protected FrameConfigBase(String id, Header header, Int32 rssi, Boolean isMBus = false)
            : base(id, header, rssi, isMBus)
        { }
    }


    /// <summary>
    /// The element tables are static fields of this non-generic class, so every subclass shares one
    /// list and one bit-field map.
    /// </summary>
    public abstract class FrameConfigReferenceBase : FrameConfigBase
    {
        #region IFrameConfigBase membres

        /// <summary>
        /// Gives the element ids wanted in this frame, in output order, optionally narrowed by a
        /// list of blocks.
        /// </summary>
        protected abstract Byte[] Orders(List<Byte> blocksFrame = null);

        /// <summary>
        /// For each order id: use the parsed element data when it holds a value; otherwise, if the
        /// registered element is a data-id element, read the value from the current device's stored
        /// data; otherwise use the registered element's own parameter. Ids with no registered
        /// element add nothing.
        /// </summary>
        public virtual IList<IDataParameter> GetDataParameters(List<Byte> blocksFrame = null)
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            foreach (Byte order in Orders(blocksFrame).ToArray())
            {
                FrameElementData elemData = ElementData(order);
                if (elemData != null && elemData.Value!=null)
                {
                    parameters.Add(elemData.DataParameter);
                }
                else if (Element(order) is IFrameElementDataId)
                {
                    parameters.Add(((FrameElementFromDataId)Element(order)).Parse(MiuId).DataParameter);
                }
                else
                {
                    IFrameElement elem = Element(order);
                    if(elem != null)
                    {
                       parameters.Add(elem.DataParameter);
                    }
                } 
            }
            return parameters;
        }

        /// <summary>
        /// Converts between order and frame bytes and element values, for both Parse and Format.
        /// </summary>
        protected abstract Galrivan.RWCybleTool.Utils.Parameters.IParameterParser Parser { get; }

        #endregion

        /// <summary>
        /// The product type is ignored; every caller gets a read-only view of the same shared list.
        /// </summary>
        protected override IList<IFrameElement> Elements(ProductType productType)
        {
            return elements.AsReadOnly();
        }

        /// <summary>
        /// Maps each bit id to the bit-field element that packs it, so one lookup by id finds the
        /// containing field. Dictionary.Add throws if the same bit id is registered twice.
        /// </summary>
        protected static readonly Dictionary<Int32, IFrameElementIndexArray> dicElements = new Dictionary<Int32, IFrameElementIndexArray>();
        /// <summary>
        /// List.Find returns the first element with a given Id, so the earliest registration wins
        /// when ids repeat.
        /// </summary>
        protected static List<IFrameElement> elements = new List<IFrameElement>();
        static protected readonly Dictionary<String, Int32> dicReference = new Dictionary<String, Int32>();

        protected static void Add(IFrameElement elem)
        {
            elements.Add(elem);
        }

        /// <summary>
        /// Registers the bit-field container as an ordinary element and maps each of its member ids
        /// to it. A null member array registers only the container.
        /// </summary>
        protected static void Add(IFrameElementIndexArray param, IFrameElementBitFieldElem[] elems)
        {
            elements.Add(param);
            if (elems != null)
            {
                foreach (IFrameElementBitFieldElem elem in elems)
                {
                    dicElements.Add(elem.Id, param);
                }
            }            
        }

        protected FrameConfigReferenceBase(String id, Header header, Int32 rssi)
            : base(id, header, rssi)
        {
        }

        /// <summary>
        /// Earlier values are cleared first, so a parse that fails (the parser returns null) leaves
        /// no stale data behind and returns false.
        /// </summary>
        public Boolean Parse(Byte[] orders, Byte[] frame)
        {
            elementsData.Clear();
            List<IFrameElementValue> list = Parser.Parse(MiuId, orders, frame);

            if (list == null)
            {
                return false;
            }
            elementsData.AddRange(list);
            return true;
        }

        public static Byte[] Format(Galrivan.RWCybleTool.Utils.Parameters.IParameterParser parser, IEnumerable<IDataParameter> parameters )
        {
            return parser.Format(parameters);
        }

        static private IFrameElement Element(Int32 index)
        {
            return elements.Find(arg => arg.Id == index);
        }

        /// <summary>
        /// Returns null for ids that belong to no bit field, which lets GetParameters tell bit ids
        /// from plain element ids.
        /// </summary>
        static private IFrameElement ElementArray(Int32 index)
        {
            if (!dicElements.ContainsKey(index))
                return null;
            return dicElements[index];
        }

        /// <summary>
        /// First throws InvalidOperationException when no element has the id. On success the result
        /// is always true.
        /// </summary>
        protected static Boolean UpdateConfigurationElement(Int32 id, String value)
        {
            (elements.First(e => e.Id == id).DataParameter as DataParameter).SetValue(value);
            return true;
        }

        /// <summary>
        /// Builds the parameter list for a set of order ids. For a bit id, inverted members get a
        /// new parameter set to true, and plain members have their shared parameter set to false in
        /// place. Both values stand for a cleared bit, because FrameElementBitFieldIndex.Format
        /// flips the status of inverted members: true on an inverted member and false on a plain
        /// one both leave the mask unset. Other ids take the registered element's parameter, and
        /// unknown ids are skipped.
        /// </summary>
        static protected IEnumerable<IDataParameter> GetParameters(Byte[] orders)
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            // ind holds the number of order ids, taken once before the loop starts.
            for (Int32 ind = orders.Count(), index = 0; index < ind; index++)
            {
                FrameElementBase element;
                Int32 id = orders[index];
                FrameElementBitField eleBitField = ElementArray(id) as FrameElementBitField;
                if ( eleBitField != null)
                {
                    element = eleBitField.Element(id) as FrameElementBase;
                    DataParameter dataParam = element.DataParameter as DataParameter;
                    if (eleBitField.Element(id).Inverted)
                    {
                        dataParam = DataParameter.Create(dataParam.Id, dataParam.Name, dataParam.ShortName, Galrivan.RWCybleTool.Utils.Converters.BoolToString.Convert(true), dataParam.Length);
                    }
                    else
                    {
                        dataParam.SetValue(Galrivan.RWCybleTool.Utils.Converters.BoolToString.Convert(false));
                    }
                    parameters.Add(dataParam);
                    continue;
                }

                element = (FrameElementBase)Element(orders[index]);
                if (element != null)
                {
                    parameters.Add(element.DataParameter);
                }
            }
            return parameters.AsReadOnly();
        }

        /// <summary>
        /// Keeps only parameters flagged ToUpdate, in their original order.
        /// </summary>
        static public List<IDataParameter> Selected(IEnumerable<IDataParameter> parameters)
        {
            return parameters.Where(elem => elem.ToUpdate).ToList();
        }

        public override String ToXml(ProductType product)
        {
            return ToXml(product,true);
        }
        #region FrameElementIndexControl

        /// <summary>
        /// Fixed-length element whose length and decoding come from its transformer.
        /// </summary>
        protected class FrameElementIndex : FrameElement, IFrameElementIndex
        {
            public FrameElementIndex(Int32 pos, String shortName, IDataTransformer trans, String name)
                : base(pos, trans, name, shortName)
            { }

            public FrameElementIndex(Int32 pos, String shortName, IDataTransformer trans, String name, Byte[] header, String format)
                : base(pos, trans, name, shortName, header, format)
            { }

            /// <summary>
            /// Returns null when the position is exactly at the end of the frame, so callers can
            /// stop reading. A zero-length transformer raises UtilException instead of reading
            /// nothing forever. After a read, posFrame has moved forward by the element length.
            /// </summary>
            public IFrameElementValue Parse(Byte[] frame, ref Int32 posFrame)
            {
                Byte length = transformer.Length;
                if (posFrame == frame.Length)
                {
                    return null;
                }
                if (length == 0)
                {
                    throw new UtilException("FrameElementIndex -> Transformer error in parse !", UtilException.ErrorCode.TransformerError);
                }
                Byte[] rawData = frame.Skip(posFrame).Take(length).ToArray();
                FrameElementData elemData = new FrameElementData(this, transformer.TransformData(rawData), rawData, null);
                posFrame += length;
                return elemData;
            }

            /// <summary>
            /// When the transformer is an IntegerTransformer and a format string is set, the text
            /// is read as hexadecimal first; for example, "1A" is passed on as 26. Otherwise the
            /// text goes to the transformer as it is. Any failure becomes a ParameterException
            /// whose message starts with the element name.
            /// </summary>
            public virtual Byte[] Format(String value)
            {
                try
                {
                    IntegerTransformer intTransformer = transformer as IntegerTransformer;
                    if (intTransformer != null && !String.IsNullOrEmpty(format))
                    {
                        Object hexValue = Int32.Parse(value, NumberStyles.HexNumber);
                        return transformer.TransformValue(hexValue);
                    }
                    return transformer.TransformValue(value);
                }
                catch (Exception ex)
                {
                    throw new ParameterException(String.Format(" [{0}] {1}", Name, ex.Message), Name);
                }
            }
        }

        /// <summary>
        /// Formats through an IDataInput, while parsing still uses the transformer of that input.
        /// </summary>
        protected class FrameElementIndexControl : FrameElementIndex
        {
            private readonly IDataInput transInput;

            public FrameElementIndexControl(Int32 pos, String shortName, IDataInput trans, String name)
                : this(pos, shortName, trans, name, null, null)
            {
                transInput = trans;
            }

            public FrameElementIndexControl(Int32 pos, String shortName, IDataInput trans, String name, Byte[] header = null, String format = null)
                : base(pos, shortName, trans.Transformer, name, header, format)
            {
                transInput = trans;
            }

            public override Byte[] Format(String value)
            {
                try
                {
                    return transInput.Transform(value);
                }
                catch (Exception ex)
                {
                    throw new ParameterException(String.Format(" [{0}] {1}", Name, ex.Message), Name);
                }
            }
        }

        /// <summary>
        /// Fixed-length ASCII text field; the inverted flag decides which side the text is aligned
        /// to.
        /// </summary>
        protected class FrameElementTextIndex : FrameElementText, IFrameElementIndex
        {
            protected ASCIITransformer asciiTransformer;
            protected readonly Boolean inverted;

            public FrameElementTextIndex(Int32 pos, String shortName, Int32 length, String name, Boolean inverted)
                : base(pos, length, name, shortName, null, null)
            {
                this.inverted = inverted;
                asciiTransformer = new ASCIITransformer((Byte)length, inverted);
            }

            /// <summary>
            /// Copies exactly Length bytes. Array.Copy throws if fewer than Length bytes remain
            /// after posFrame.
            /// </summary>
            public IFrameElementValue Parse(Byte[] frame, ref Int32 posFrame)
            {
                Byte[] rawData = new Byte[Length];
                Array.Copy(frame, posFrame, rawData, 0, Length);
                posFrame += Length;
                return new FrameElementData(this, asciiTransformer.Transform(rawData));
            }

            /// <summary>
            /// Cuts the text to Length and converts it. Without inversion the bytes are
            /// right-aligned, otherwise left-aligned, and the rest stays zero. For example, with
            /// Length 6 and 3 converted bytes, they land at indexes 3 to 5, or at 0 to 2 when
            /// inverted.
            /// </summary>
            private Byte[] FormatDeep1(String value)
            {
                String text = value.Length < Length ? value : value.Substring(0, Length);
                Byte[] bytes = asciiTransformer.Transform(text);
                Byte[] result = new Byte[Length];
                if (bytes.Length == Length)
                {
                    Array.Copy(bytes, result, Length);
                }
                if (!inverted)
                {
                    Int32 offset = Length - bytes.Length;
                    Array.Copy(bytes, 0, result, offset, bytes.Length);
                }
                else
                {
                    Array.Copy(bytes, 0, result, 0, bytes.Length);
                }
                return result;
            }

            /// <summary>
            /// An empty value is encoded as Length ASCII spaces.
            /// </summary>
            private Byte[] EmptyParam()
            {
                Byte[] result = new Byte[Length];
                for (Int32 index = 0; index < Length; index++)
                {
                    result[index] = 32;
                }
                return result;
            }

            /// <summary>
            /// Null or empty text gives all spaces. Text longer than Length raises a
            /// ParameterException that states both lengths, and other failures are wrapped with the
            /// element name.
            /// </summary>
            public Byte[] Format(String value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return EmptyParam();
                }
                if (value.Length > Length)
                {
                    throw new ParameterException(String.Format(" [{0}] : Length is {1} max is {2}", Name, value.Length, Length), Name);
                }
                try
                {
                    return FormatDeep1(value);
                }
                catch (Exception ex)
                {
                    throw new ParameterException(String.Format(" [{0}] {1}", Name, ex.Message), Name);
                }
            }
        }

        protected class FrameElementTextVarLengthIndex : FrameElementTextIndex, IFrameElementTextVarLengthIndex
        {
            public FrameElementTextVarLengthIndex(Int32 pos, String shortName, Int32 length, String name, Boolean inverted)
                : base(pos, shortName, length, name, inverted)
            { }

            /// <summary>
            /// Replaces the instance's ASCII transformer with one sized plength (or Length when
            /// plength is null), and it stays in place for later calls. The length check and the
            /// padding in Format still use Length.
            /// </summary>
            public Byte[] Format(String value, Int32? plength)
            {
                asciiTransformer = new ASCIITransformer((Byte)(plength ?? Length), inverted);
                return Format(value);
            }
        }

        /// <summary>
        /// Packs boolean member elements into one integer. value and data build up across Format
        /// calls, so Init has to run before a new frame is formatted to reset both to zero.
        /// </summary>
        protected class FrameElementBitFieldIndex : FrameElementBitField, IFrameElementIndexArray
        {
            private Byte[] data;
            private UInt32 value;

            public FrameElementBitFieldIndex(Int32 id, IDataTransformer trans, IEnumerable<IFrameElementBitFieldElem> elems)
                : base(id, trans, elems)
            { }

            private Boolean Converter(String valueTxt)
            {
                return Galrivan.RWCybleTool.Utils.Converters.BoolToString.Convert(valueTxt);
            }

            /// <summary>
            /// Bits are only ever set, never cleared, and data is re-encoded only when a bit is
            /// set. For example, setting masks 0x01 and then 0x04 gives a value of 5.
            /// </summary>
            private void Format(UInt32 mask, Boolean status)
            {
                if (!status)
                {
                    return;
                }
                value |= mask;
                data = transformer.TransformValue((Int32)value);
            }

            /// <summary>
            /// Adapts the base Parse, which uses a nullable position, and copies the moved position
            /// back. A null result becomes 0.
            /// </summary>
            public IFrameElementValue[] Parse(Byte[] frame, ref Int32 posFrame)
            {
                Int32? position = posFrame;
                IFrameElementData[] datas = Parse(frame, ref position, false);
                posFrame = position.GetValueOrDefault();
                return datas;
            }

            public void Init()
            {
                value = 0;
                data = transformer.TransformValue("0");
            }

            /// <summary>
            /// Finds the member by id, converts the text to a boolean and flips it for inverted
            /// members. It then ORs the mask into the running value and returns the encoding of all
            /// bits set so far.
            /// </summary>
            public Byte[] Format(Int32 id, String valueTxt)
            {
                IFrameElementBitFieldElem elem = Element(id);
                UInt32 mask = elem.Mask;
                Boolean status = Converter(valueTxt);
                if (elem.Inverted)
                {
                    status = !status;
                }
                Format(mask, status);
                return data;
            }
        }

        /// <summary>
        /// Element whose value is not read from the frame but from the device's stored data under
        /// dataId.
        /// </summary>
        protected class FrameElementDataIndex : FrameElement, IFrameElementDataIndex
        {
            private readonly Int32 dataId;

            public FrameElementDataIndex(Int32 pos, String shortName, Int32 dataId, String name, String format = null)
                : base(pos, null, name, shortName, null, format)
            {
                this.dataId = dataId;
            }

            public IFrameElementValue Parse(String miu)
            {
                return new FrameElementData(this, FrameManager.CybleData(miu, dataId), null, null);
            }
        }

        #endregion
    }


}
