/*
 * Abstract base that decodes one frame from a byte array into an ordered list of element values
 * plus pending and all alarm lists, then renders those values as text lines, a dictionary or XML.
 * A subclass supplies the element layout for each product type through Elements. ParseInfoBloc
 * clears earlier results, walks that layout and sends each element, by its runtime type, to a
 * Parse overload that appends FrameElementData entries to elementsData and collects alarms. A
 * nullable offset is passed by ref through every element parse; it starts at 0 for M-Bus frames
 * and null otherwise, and it grows when an element uses an extra byte, which shifts all later
 * elements. GetElements, GetValues, ToXml and ToList only see data after ParseInfoBloc has run.
 * Header fields are read from the Header given at construction, with 0 or empty defaults when it
 * is null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Export;
using Galrivan.RWCybleTool.Utils.Frames.Helpers;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Transformer;

namespace Galrivan.RWCybleTool.Utils.Frames
{
    /// <summary>
    /// Represents a base class for all Cyble frames
    /// </summary>
    public abstract class FrameBase : IFrameBase
    {
        #region Constants,Read-only,Static fields


        /// <summary>
        /// Shared by all frames and subclasses rather than created per frame; the numeric arguments
        /// set how the transformers are built, for example 4 and 3 for the two BCD transformers.
        /// </summary>
        protected static DateTypeIConverter dateIConv = new DateTypeIConverter();
        protected static DateTypeGConverter dateGConv = new DateTypeGConverter();
        protected static DateType5Converter date5Conv = new DateType5Converter();
        protected static BCDTransformer bcd8Conv = new BCDTransformer(4);
        protected static BCDTransformer bcd6Conv = new BCDTransformer(3);
        protected static IntegerTransformer int4Conv = new IntegerTransformer(4);
        protected static IntegerTransformer int3Conv = new IntegerTransformer(3);
        protected static IntegerTransformer int2Conv = new IntegerTransformer(2);
        protected static WiredAlarmsConverter alarmsConv = new WiredAlarmsConverter();
        protected static ByteTransformer byteConv = new ByteTransformer();
        protected static IntegerPartialTransformer pulseRFConv = new IntegerPartialTransformer(1, 0, 1);



        #endregion

        #region Member fields

        /// <summary>
        /// Signal strength given at construction; the shorter constructor sets it to 0.
        /// </summary>
        readonly int rssi;
        readonly string miuId;
        /// <summary>
        /// Worked out once in the constructor from the header's numeric manufacturer; stays null
        /// when no header is given.
        /// </summary>
        readonly string manufacturer;

        protected readonly Header header;
        /// <summary>
        /// Taken when the frame object is built, in local time, not when ParseInfoBloc runs.
        /// </summary>
        private readonly DateTime timeStamp = DateTime.Now;


        /// <summary>
        /// Parsed values in the order the elements were parsed; filled by the Parse overloads and
        /// emptied by Clear.
        /// </summary>
        protected readonly List<IFrameElementValue> elementsData = new List<IFrameElementValue>();
        /// <summary>
        /// Filled first from alarm elements and then from the header, in ParseInfoBloc.
        /// </summary>
        readonly List<EAlarmType> pendingAlarms = new List<EAlarmType>();
        readonly List<EAlarmType> allAlarms = new List<EAlarmType>();

        #endregion

        #region Construction/Destruction

        /// <summary>
        /// header may be null; the header-based properties then return 0 or an empty string instead
        /// of reading it. isMBus sets the starting offset used by ParseInfoBloc.
        /// </summary>
        protected FrameBase(string miuId, Header header, int rssi, bool isMBus = false)
        {
            this.miuId = miuId;
            this.header = header;
            if (header != null)
                manufacturer = Cyble.Cyble.ManufacturerCode(header.Manufacturer);
            this.rssi = rssi;
            this.IsMBus = isMBus;
        }

        /// <summary>
        /// Same as the full constructor with an rssi of 0.
        /// </summary>
        protected FrameBase(string id, Header header, bool isMBus = false) : this(id, header, 0, isMBus)
        {
        }

        #endregion

        #region Factory methods

        /// <summary>
        /// Builds a plain element with no header bytes or format, so ErrorData never flags it and
        /// its position is not shifted by any header length.
        /// </summary>
        internal static IFrameElement CreateFrameElement(int pos, IDataTransformer trans, string name, string shortName)
        {
            return new FrameElement(pos, trans, name, shortName);
        }

        /// <summary>
        /// Chooses the constructor by the runtime type of elem. An existing FrameElementData is
        /// copied and keeps its element and Vife. A plain FrameElement is used as it is, with no
        /// raw bytes or Vife. Any other IFrameElement is wrapped in a new FrameElement with no
        /// transformer. The FrameElementData test comes first because FrameElementData is an
        /// IFrameElement but not a FrameElement.
        /// </summary>
        internal static IFrameElementData CreateFrameElementData(IFrameElement elem, object data)
        {
            var elemData = elem as FrameElementData;
            if (elemData != null)
                return new FrameElementData(elemData, data, null);
            var frameElem = elem as FrameElement;
            if (frameElem == null)
                return new FrameElementData(elem, data, null);
            return new FrameElementData(frameElem, data, null, null);
        }

        /// <summary>
        /// Same dispatch as the overload above, but it takes the value and raw bytes from an
        /// existing IFrameElementValue.
        /// </summary>
        internal static IFrameElementData CreateFrameElementData(IFrameElement elem, IFrameElementValue value)
        {
            var elemData = elem as FrameElementData;
            if (elemData != null)
                return new FrameElementData(elemData, value.Value, value.RawData);
            var frameElem = elem as FrameElement;
            if (frameElem == null)
                return new FrameElementData(elem, value.Value, value.RawData);
            return new FrameElementData(frameElem, value.Value, value.RawData, null);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Layout supplied by the subclass for a product type; ParseInfoBloc casts each entry to
        /// FrameElement, so every entry must be one or the loop throws.
        /// </summary>
        protected abstract IList<IFrameElement> Elements(ProductType productType);

        public abstract string Type { get; }

        public abstract FrameManager.Norm Norm { get; }

        public abstract FrameManager.Frame Frame { get; }

        /// <summary>
        /// Set once at construction; ParseInfoBloc uses it to start the offset at 0 instead of
        /// null.
        /// </summary>
        public bool IsMBus { get; private set; }

        /// <summary>
        /// The values of the elements of the frame
        /// (so if the xml transformation was never called until now,
        ///  these IFrameElementData values are null)
        /// </summary>
        protected IList<IFrameElementValue> DataElements
        {
            // Read-only view over the live list, so a later parse shows through any reference
            // obtained earlier.
            get { return elementsData.AsReadOnly(); }
        }

        public IList<EAlarmType> PendingAlarms
        {
            get { return pendingAlarms.AsReadOnly(); }
        }

        public IList<EAlarmType> AllAlarms
        {
            get { return allAlarms.AsReadOnly(); }
        }

        public DateTime TimeStamp
        {
            get { return timeStamp; }
        }

        public string TimeStampText
        {
            // Formatted with the current culture, so the text depends on the regional settings of
            // the machine.
            get { return timeStamp.ToString(CultureInfo.CurrentCulture); }
        }

        public string MiuId
        {
            get { return miuId; }
        }

        public string Meter
        {
            get
            {
                // Empty when no header was given; the numeric header properties below return 0 in
                // that case.
                if (header == null)
                {
                    return string.Empty;
                }
                return header.Meter;
            }
        }

        public Galrivan.RWCybleTool.Utils.Cyble.Cyble.Address MeterAddress
        {
            // Null unless the header is a long MBusRFHeader; see GetMeterAddress.
            get { return GetMeterAddress(); }
        }

        public string Manufacturer
        {
            get { return manufacturer; }
        }

        public int ManufacturerId
        {
            get
            {
                if (header == null)
                {
                    return 0;
                }
                return header.Manufacturer;
            }
        }

        public byte Version
        {
            get
            {
                if (header == null)
                {
                    return 0;
                }
                return header.Version;
            }
        }

        public byte Device
        {
            get
            {
                if (header == null)
                {
                    return 0;
                }
                return header.Device;
            }
        }

        public int Rssi
        {
            get { return rssi; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Return true if it's a basic Cyble we are dealing with
        /// </summary>
        /// <returns></returns>
        public virtual bool IsBasicCyble()
        {
            // Virtual so a subclass can report true; the base class always returns false.
            return false;
        }

        /// <summary>
        /// Returns true if the header is valid
        /// </summary>
        /// <returns></returns>
        public bool IsHeaderValide()
        {
            // Only checks that a header was given at construction; no header content is checked
            // here.
            return header != null;
        }

        /// <summary>
        /// Retourne Vrai si le Control Byte est valide
        /// </summary>
        public bool IsAddressValide
        {
            get { return header.IsAddressValide; }
        }

        /// <summary>
        /// Each entry is the value's ToString, which for the FrameElementData entries added by the
        /// Parse overloads gives the short name and value through LineFormat. The list is empty
        /// before the first ParseInfoBloc.
        /// </summary>
        public virtual IList<string> GetElements()
        {
            var de = DataElements;
            int count = de.Count;
            var list = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                list.Add(de[i].ToString());
            }
            return list.AsReadOnly();
        }

        /// <summary>
        /// Converted values in the same order as GetElements, so index i of both lists refers to
        /// the same element.
        /// </summary>
        public virtual IList<object> GetValues()
        {
            var de = DataElements;
            int count = de.Count;
            var list = new List<object>(count);
            for (int i = 0; i < count; i++)
            {
                list.Add(de[i].Value);
            }
            return list.AsReadOnly();
        }

        /// <summary>
        /// Needs all three: a header exists, it reports a long header, and it is an MBusRFHeader,
        /// whose meter manufacturer, version and device fill the address; otherwise the result is
        /// null.
        /// </summary>
        private Cyble.Cyble.Address GetMeterAddress()
        {
            var mbusHH = header as MBusRFHeader;
            if (header == null || !header.IsLongHeader || mbusHH == null)
            {
                return null;
            }
            return new Cyble.Cyble.Address(header.Meter, mbusHH.MeterManufacturer, mbusHH.MeterVersion,
                                          mbusHH.MeterDevice);
        }

        /// <summary>
        /// Looks up by Id, which is the element's layout position and not the list index. Returns
        /// null when no entry has that Id or the entry is not a FrameElementData; with duplicate
        /// Ids the first match wins.
        /// </summary>
        protected FrameElementData ElementData(int index)
        {
            return elementsData.Find(arg => arg.Id == index) as FrameElementData;
        }

        /// <summary>
        /// Called at the start of ParseInfoBloc so that parsing twice with the same frame object
        /// does not append a second copy of every value and alarm.
        /// </summary>
        protected void Clear()
        {

            elementsData.Clear();
            pendingAlarms.Clear();
            allAlarms.Clear();
        }

        /// <summary>
        /// Data-id values come from the device object looked up by MiuId, not from the frame bytes;
        /// any other IFrameElementDataId implementation is only logged at debug level and adds
        /// nothing.
        /// </summary>
        protected void Parse(IFrameElementDataId elem)
        {
            var eId = elem as FrameElementFromDataId;
            if (eId == null)
            {
                Logger.Instance.Log(Logger.Module.Frame, Logger.Level.Debug,
                                    "Frame FrameElementFromDataId Parsing: Error unknown type !");
                return;
            }
            elementsData.Add(eId.Parse(MiuId));
        }

        /// <summary>
        /// Reads the lists the element filled during its own Parse, so it must run after that
        /// parse; the int codes are cast to EAlarmType.
        /// </summary>
        protected void Parse(FrameElementAlarm alarm)
        {
            pendingAlarms.AddRange(from arg in alarm.PendingAlarms select (EAlarmType) arg);
            allAlarms.AddRange(from arg in alarm.AllAlarms select (EAlarmType) arg);
        }

        /// <summary>
        /// The order of the type tests matters because the element classes inherit from each other.
        /// Data-id elements go first, so their null transformer is never used on bytes. Bit fields
        /// come next, so they add one value per bit instead of one value. A FrameElementAlarm
        /// passes both of the last two tests: its value is added, then the alarms it has just
        /// parsed are collected.
        /// </summary>
        protected void Parse(byte[] frame, IFrameElement elem, ref int? offset)
        {
            var eId = elem as IFrameElementDataId;
            if (eId != null)
            {
                Parse(eId);
                return;
            }
            var eBit = elem as FrameElementBitField;
            if (eBit != null)
            {
                Parse(frame, eBit, ref offset);
                return;
            }




            var eIndex = elem as FrameElement;
            if (eIndex != null)
                elementsData.Add(eIndex.Parse(frame, ref offset));

            var eAlarm = elem as FrameElementAlarm;
            if (eAlarm != null)
                Parse(eAlarm);
        }

        /// <summary>
        /// Adds one entry per bit-field element, in the order the bit field lists them.
        /// </summary>
        protected void Parse(byte[] frame, FrameElementBitField elem, ref int? offset)
        {
            IFrameElementData[] data = elem.Parse(frame, ref offset);
            foreach (IFrameElementData d in data)
                elementsData.Add(d);
        }

        /// <summary>
        /// Decodes a whole frame into elementsData and the alarm lists and replaces any earlier
        /// result. Every path that returns gives true.
        /// </summary>
        public virtual bool ParseInfoBloc(byte[] frame)
        {

            // The offset is shared by ref across all elements, so an extra byte used by one
            // element shifts every later one. When it starts as null, Position never looks for
            // that byte and the offset adds nothing to positions.
            int? offset =IsMBus ? 0 : (int?)null;
            // Reading frame[0] throws on an empty array, and it does so before Clear, so earlier
            // results are kept when that happens.
            ProductType productType = ProductHelper.ProductType(frame[0]);
            Clear();
            foreach (FrameElement elem in Elements(productType))
            {
                // Elements whose data-parameter Id is not below the frame length are skipped, so a
                // short frame gives fewer values.
                if (elem.DataParameter.Id < frame.Length)
                {
                    Parse(frame, elem, ref offset);
                }
            }

            if (header == null)
                return true;

            // Header alarms are added after the alarms collected from alarm elements, and both
            // lists keep that order.
            pendingAlarms.AddRange(header.PendingAlarms);
            allAlarms.AddRange(header.AllAlarms);
            return true;
        }

        public abstract IFrameKey FrameKey { get; }

        public virtual string ToXml(ProductType product)
        {
            // Plain export: each element is dumped with its short name only; see the protected
            // overload.
            return ToXml(product, false);
        }

        /// <summary>
        /// With parsing true, the dumper also gets the product and each element's Id. Any exception
        /// from an element is logged and makes the whole result an empty string, so partial XML is
        /// never returned. A frame with no values still gives the opening and closing Frame tags.
        /// </summary>
        protected string ToXml(ProductType product, bool parsing)
        {
            try
            {
                // For a Type of "T1" the result begins with <Frame value="T1" > and ends with
                // </Frame >.
                var res = new StringBuilder(string.Format("<Frame value=\"{0}\" > ", Type));
                foreach (FrameElementData elem in DataElements)
                    res.Append(elem.ToXml(product, parsing));


                res.Append("</Frame >");
                return res.ToString();
            }
            catch (Exception e)
            {
                Logger.Instance.Log(Logger.Module.Frame, Logger.Level.Error, "FrameBase -> ToXml Exception  " + e.Message);
                return System.String.Empty;
            }
        }

        /// <summary>
        /// Keys are element Ids, so two values with the same Id make Dictionary.Add throw. That
        /// failure, like any other, is logged and rethrown as an Exception carrying the error
        /// manager's frame-level message. Entries added before the failure stay in dico.
        /// </summary>
        public void ToList(Dictionary<int, string> dico, ProductType product)
        {
            try
            {
                foreach (FrameElementData elem in DataElements)
                    dico.Add(elem.Id, elem.ValueToString());
            }
            catch (Exception e)
            {
                Logger.Instance.Log(Logger.Module.Frame, Logger.Level.Error, "FrameBase -> ToXml Exception  " + e.Message);
                throw new Exception(UtilsFactory.ErrorManager().Message(Galrivan.RWCybleTool.Utils.Exceptions.ErrorLevel.Frame));
            }
        }

        #endregion

        #region Inner types

        /// <summary>
        /// A class which provides basic data about the frame
        /// </summary>
        public class FrameDescription
        {
            public string Name { get; private set; }
            public FrameManager.Frame FrameType { get; private set; }

            /// <summary>
            /// Name and FrameType are fixed at construction; this list is the only part that grows,
            /// through Add, and it is exposed read-only.
            /// </summary>
            readonly List<string> elements = new List<string>();

            public IList<string> Elements
            {
                get { return elements.AsReadOnly(); }
            }

            public FrameDescription(string name, FrameManager.Frame type)
            {
                Name = name;
                FrameType = type;
            }

            public void Add(string elem)
            {
                elements.Add(elem);
            }
        }

        #region Classes of elements

        /// <summary>
        /// A value of element
        /// </summary>
        protected abstract class FrameElementValue : FrameElementBase, IFrameElementValue
        {
            public abstract object Value { get; }

            public abstract string ValueToString();

            public abstract byte[] RawData { get; }

            public abstract int? Length { get; }

            /// <summary>
            /// The layout is chosen by Configuration.LineDecorator: 1 gives "Vol (12)", 3 gives
            /// "Vol : 12", and 0 or any other value gives "Vol [12]".
            /// </summary>
            public static string LineFormat(string label, string value)
            {
                switch (Configuration.LineDecorator)
                {
                    case 1:
                        return string.Format("{0} ({1})", label, value);
                    case 3:
                        return string.Format("{0} : {1}", label, value);
                    default: // 0
                        return string.Format("{0} [{1}]", label, value);
                }
            }

            public override string ToString()
            {
                // Used by GetElements to build each display line.
                return LineFormat(ShortName, ValueToString());
            }

            public abstract string ToXml(ProductType product, bool parsing);

            /// <summary>
            /// A null element gives Id 0 and null names instead of throwing.
            /// </summary>
            protected FrameElementValue(IFrameElement param) : base(param == null ? 0 : param.Id, param == null ? null : param.Name, param == null ? null : param.ShortName)
            {
            }
        }

        /// <summary>
        /// The data of the element
        /// </summary>
        protected class FrameElementData : FrameElementValue, IFrameElementData

        {
            /// <summary>
            /// The element this value came from; its format and transformer drive ValueToString and
            /// Length. The IFrameElement constructor wraps other element kinds in a new
            /// FrameElement so the field can keep this type.
            /// </summary>
            protected readonly FrameElement param;
            readonly object value = null;
            readonly byte[] rawValue = null;

            public override object Value { get { return value; } }

            public override byte[] RawData { get { return rawValue; } }

            /// <summary>
            /// Extra byte read by Position when the element has one, otherwise null; the copy
            /// constructor carries it over.
            /// </summary>
            public byte? Vife { get; private set; }

            public override IDataParameter DataParameter
            {
                get
                {
                    // Replaces the FrameElementBase default, which uses a fixed length.
                    return FrameElementHelper.ToDataParameter(this);
                }
            }

            /// <summary>
            /// Used for placeholder values such as TEXT_ERROR, with no raw bytes and no extra byte.
            /// </summary>
            public FrameElementData(FrameElement elem, string msg) : base(elem)
            {
                param = elem;
                value = msg;
                Vife = null;
                rawValue = null;
            }

            public FrameElementData(FrameElement elem, object data, byte[] rawData = null, byte? vife = null) : base(elem)
            {
                param = elem;
                value = data;
                Vife = vife;
                rawValue = rawData;
            }

            public FrameElementData(IFrameElement elem, object data, byte[] rawData = null) : base(elem)
            {
                // The wrapper has no transformer, so Length returns null; only Id and the names
                // carry over.
                param = new FrameElement(elem.Id, null, elem.Name, elem.ShortName);
                value = data;
                Vife = null;
                rawValue = rawData;
            }

            /// <summary>
            /// Copy constructor
            /// </summary>
            /// <param name="elem"></param>
            /// <param name="data"></param>
            /// <param name="rawData"></param>
            public FrameElementData(FrameElementData elem, object data, byte[] rawData = null)
                : base(elem.param)
            {
                // Keeps the source's element and Vife but takes the new value and raw bytes; when
                // rawData is omitted the old raw bytes are not kept.
                param = elem.param;
                value = data;
                Vife = elem.Vife;
                rawValue = rawData;
            }

            /// <summary>
            /// Bools are checked first, so they go through BoolToString and never through the
            /// format. A null value gives a single space. Otherwise the element's format is
            /// applied, or "{0}" when it has none; for example the format "{0:000}" with value 7
            /// gives "007".
            /// </summary>
            public override string ValueToString()
            {
                if (value is bool)
                {
                    return BoolToString.Convert((bool) value);
                }
                string format = (string.IsNullOrEmpty(param.format) ? "{0}" : param.format);
                if (Value == null) return " ";
                return string.Format(format, Value);
            }

            /// <summary>
            /// Only ASCII-transformed elements report a length; every other transformer, and no
            /// transformer, gives null.
            /// </summary>
            public override int? Length
            {
                get
                {
                    if (param.transformer is ASCIITransformer)
                    {
                        return ((ASCIITransformer) param.transformer).Length;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Elements with no short name are left out of the XML. With parsing false only the
            /// short name and value are dumped; with parsing true the product and Id are passed to
            /// the dumper as well.
            /// </summary>
            public override string ToXml(ProductType product, bool parsing)
            {
                if (String.IsNullOrEmpty(param.ShortName))
                {
                    return string.Empty;
                }

                if (!parsing)
                {
                    return XmlDumperManager.GetInstance().Dump(param.ShortName, Value.ToString());
                }
                return XmlDumperManager.GetInstance().Dump(product, param.Id, param.ShortName, Value.ToString());
            }
        }

        protected abstract class FrameElementBase : IFrameElement 
        {
            /// <summary>
            /// Byte index of the element in the frame before header length and offset are added; it
            /// also serves as the Id.
            /// </summary>
            protected internal readonly int position;
            readonly string name;
            readonly string shortName;

            public string Name
            {
                get { return name; }
            }

            public string ShortName
            {
                get { return shortName; }
            }

            public int Id
            {
                get { return position; }
            }

            /// <summary>
            /// Default description with a fixed length of 10; FrameElement and FrameElementData
            /// override it.
            /// </summary>
            public virtual IDataParameter DataParameter
            {
                get
                {
                    return Parameters.DataParameter.Create(Id, Name, ShortName, "", 10);
                }
            }

            protected FrameElementBase(int pos, string name, string shortName)
            {
                position = pos;
                this.name = name;
                this.shortName = shortName;
            }

            /// <summary>
            /// Copies identity only, meaning position and names, and no transformer or header.
            /// </summary>
            protected FrameElementBase(IFrameElement elem)
            {
                position = elem.Id;
                name = elem.Name;
                shortName = elem.ShortName;
            }

            public override string ToString()
            {
                // Right-aligns the position in three characters; for example 7 and "Vol" give "  7
                // Vol".
                return string.Format("{0,3} {1}", position, ShortName);
            }
        }

        /// <summary>
        /// A typical element
        /// </summary>
        protected class FrameElement : FrameElementBase, IFrameElementWhithParser
        {
            /// <summary>
            /// Converts the raw bytes; its Length also sets how many bytes Parse takes.
            /// </summary>
            protected internal readonly IDataTransformer transformer;
            /// <summary>
            /// Composite format used by FrameElementData.ValueToString; null means "{0}".
            /// </summary>
            protected internal readonly string format;
            /// <summary>
            /// Bytes that come before the value in the frame. Only their count is used here, to
            /// skip past them, and having them turns on the error check and the extra-byte check.
            /// </summary>
            protected internal readonly byte[] header;

            public override IDataParameter DataParameter
            {
                get
                {
                    // The length depends on the transformer type, and later tests win. ASCII gives
                    // its own length, ByteTransformer gives 3, a 2-byte IntegerTransformer gives 5
                    // and any other IntegerTransformer gives 10. Anything else, including no
                    // transformer, gives null.
                    var tasc = transformer as ASCIITransformer;
                    var tbyte = transformer as ByteTransformer;
                    var tint = transformer as IntegerTransformer;
                    
                        int? len = tasc != null ? (int?)tasc.Length : null;
                        if (tbyte != null)
                        len = 3;
                        if (tint != null)
                            len = ((2 == tint.Length) ? 5 : 10);
                
                    return Parameters.DataParameter.Create(Id, Name, ShortName, "", len);
                }
            }

            /// <summary>
            /// No header and no format: Parse reads at position plus offset and never produces the
            /// error value.
            /// </summary>
            public FrameElement(int pos, IDataTransformer trans, string name, string shortName) : base(pos, name, shortName)
            {
                transformer = trans;
                format = null;
                header = null;
            }

            public FrameElement(int pos, IDataTransformer trans, string name, string shortName, byte[] header)
                : base(pos, name, shortName)
            {
                transformer = trans;
                format = null;
                this.header = header;
            }

            public FrameElement(int pos, IDataTransformer trans, string name, string shortName, byte[] header, string format)
                : base(pos, name, shortName)
            {
                transformer = trans;
                this.format = format;
                this.header = header;
            }

            /// <summary>
            /// Returns where the value starts: position plus header length plus the current offset.
            /// The extra byte is only looked for when the offset has a value and the header has at
            /// most two bytes. If bit 7 of the byte after the element's first byte is set, the byte
            /// two places after the element start becomes vife, the shared offset grows by one and
            /// the result moves one place further. Example: position 10, a 2-byte header, offset 0
            /// and bit 7 set in frame[11] give vife = frame[12], offset 1 and a result of 13.
            /// </summary>
            internal int Position(byte[] frame, ref int? offset, ref byte? vife)  // Bit 7 of DIF
            {

               // Initialisation
               
                var position = this.position + (header != null ? header.Length : 0) + (offset.HasValue ? offset.Value : 0);   // Pointer pour le parcours de la trame - Gestion des en-têtes
                if (offset == null || header == null || header.Length > 2 || (128 & frame[this.position + offset.Value + 1]) == 0)                // Pas d'en-tête, pas de fonction à 2 bytes ou présence d'un VIFE
                {
                    return position;
                }
                vife = frame[this.position + offset.Value + 2];
                offset++;
                return position += 1;
            }

            /// <summary>
            /// Only elements with header bytes can be flagged. The test reads the byte at position
            /// plus offset, before the header length is added, and flags it when both 0x10 and 0x20
            /// are set; for example 0x34 is flagged and 0x14 is not.
            /// </summary>
            internal bool ErrorData(byte[] frame, ref int? offset)
            {
                if (header == null)
                {
                    return false;
                }
                return (0x30 == (frame[position + (offset.HasValue ? offset.Value : 0)] & 0x30));
            }

            #region IFrameElementWhithParser

            /// <summary>
            /// Parse the element which is at the corresponding place in the array of bytes
            /// The elements are not parsed when the are directly asked because in order to be parsed,
            /// we need to know the DIF of every element
            /// </summary>
            public virtual IFrameElementData Parse(byte[] frame, ref int? offset)
            {
                // Specific - se place at the start of the field read
                if (ErrorData(frame, ref offset))
                {
                    return new FrameElementData(this, TEXT_ERROR);
                }

                byte? vife = null;
                // Must run before the bytes are taken, because it can move the start and increase
                // the shared offset.
                int position = Position(frame, ref offset, ref vife);
                // Skip and Take stop at the end of the array, so a value that runs past the frame
                // is converted from fewer bytes instead of throwing here.
                byte[] rawData = frame.Skip(position).Take(transformer.Length).ToArray();
                return new FrameElementData(this, transformer.TransformData(rawData), rawData, vife);
            }
            #endregion
        }

        /// <summary>
        /// Stored as the value, with no raw bytes, when ErrorData flags an element; ValueToString
        /// and ToXml show it unchanged.
        /// </summary>
        internal const string TEXT_ERROR = "----"; 

        /// <summary>
        /// Element that corresponds to an alarm binary field (one byte)
        /// </summary>
        protected class FrameElementAlarm : FrameElement, IFrameElementAlarm
        {
            /// <summary>
            /// Turns the numeric value into alarm codes; PendingAlarms and AllAlarms report what it
            /// holds after the last value this element parsed.
            /// </summary>
            readonly IFrameToEnum alarmTrans;

            public FrameElementAlarm(int pos, IDataTransformer trans, string name, string shortName,
                                        byte[] header, string format, IFrameToEnum alarmTrans)
                : base(pos, trans, name, shortName, header, format)
            {
                this.alarmTrans = alarmTrans;
            }

            #region IFrameElementAlarm

            public IEnumerable<int> PendingAlarms
            {
                get { return alarmTrans.PendingAlarms; }
            }

            public IEnumerable<int> AllAlarms
            {
                get { return alarmTrans.AllAlarms; }
            }

            #endregion

            /// <summary>
            /// base.Parse runs first so the alarm decoder gets the converted value, and
            /// FrameBase.Parse reads the decoder's lists only after this returns. The value text
            /// must parse as an unsigned integer, or uint.Parse throws.
            /// </summary>
            public override IFrameElementData Parse(byte[] frame, ref int? offset)
            {
                if (ErrorData(frame, ref offset))
                {
                    return new FrameElementData(this, TEXT_ERROR);
                }
                IFrameElementData data = base.Parse(frame, ref offset);
                alarmTrans.Parse(uint.Parse(data.Value.ToString()));
                return data;
            }
        }


        /// <summary>
        /// Element composing FrameElementBitField element
        /// </summary>
        protected class FrameElementBitFieldElem : FrameElementBase, IFrameElementBitFieldElem
        {
            /// <summary>
            /// ANDed with the bit field's numeric value; a non-zero result means true.
            /// </summary>
            public uint Mask { get; private set; }

            /// <summary>
            /// When set, the tested bit is flipped before it is turned into text.
            /// </summary>
            public bool Inverted { get; private set; }

            public FrameElementBitFieldElem(int id, uint mask, string name, string shortName) : base(id, name, shortName)
            {
                Mask = mask;
                Inverted = false;
            }

            public FrameElementBitFieldElem(int id, uint mask, string name, string shortName, bool inverted)
                : base(id, name, shortName)
            {
                Mask = mask;
                Inverted = inverted;
            }
        }

        /// <summary>
        /// Element composed of many other elements (bit field)
        /// </summary>
        protected class FrameElementBitField : FrameElement, IFrameElementBitField
        {
            /// <summary>
            /// Sub-elements in output order. The first one also gives the bit field its own name
            /// and short name, so the sequence must not be empty.
            /// </summary>
            readonly IEnumerable<IFrameElementBitFieldElem> elements;

            public int NbrElems
            {
                get { return elements.Count(); }
            }

            public FrameElementBitField(int pos, IDataTransformer trans, IEnumerable<IFrameElementBitFieldElem> elems)
                : base(pos, trans, elems.ElementAt(0).Name, elems.ElementAt(0).ShortName)
            {
                elements = elems;
            }

            public IFrameElementBitFieldElem Element(int id)
            {
                // Matches on Id; returns null when nothing matches.
                return elements.FirstOrDefault(arg => id == arg.Id);
            }

            /// <summary>
            /// Gives every sub-element the same placeholder text, for the case where the whole
            /// field is flagged as an error; each entry goes through the IFrameElement constructor.
            /// </summary>
            FrameElementData[] Value(string error)
            {
                int   count = elements.Count();
                var elems = new FrameElementData[count];

                for (int it = 0; it < count; it++)
                    elems[it] = new FrameElementData(elements.ElementAt(it) as FrameElementBitFieldElem, error);

                return elems.ToArray();
            }

            string ValueString(bool value)
            {
                return BoolToString.Convert(value);
            }

            /// <summary>
            /// Example: true on an inverted element is stored as the text for false.
            /// </summary>
            FrameElementData ElementData(int index, bool value)
            {
                var elem = elements.ElementAt(index) as FrameElementBitFieldElem;
                if(elem.Inverted)
                {
                    value = !value;
                }
                return new FrameElementData(elem, ValueString(value));
            }

            /// <summary>
            /// values must have at least one entry per sub-element, in the same order.
            /// </summary>
            FrameElementData[] Value(bool[] values)
            {
                int count = elements.Count();
                var elems = new FrameElementData[count];

                for (int i = 0; i < count; i++)
                {
                    elems[i] = ElementData(i, values[i]);
                }
                
            return elems.ToArray();
        }

            /// <summary>
            /// Passes the frame from posFrame to its end and lets the transformer take what it
            /// needs, then moves posFrame on by the transformer's length; posFrame must have a
            /// value. A zero length is refused with UtilException before the frame is read.
            /// </summary>
            private FrameElementData ParseFromBloc(IEnumerable<byte> frame, ref int? posFrame)
            {
                var trans = transformer.Length;
                if (trans != 0)
                {
                    var res = new FrameElementData( this, transformer.TransformData(frame.Skip(posFrame.Value).ToArray()));
                    posFrame += trans;
                    return res;
                }
                throw new Exceptions.UtilException("FrameElementIndex -> Transformer error in parse !", Exceptions.UtilException.ErrorCode.TransformerError);
            }

            #region IFrameElementWhithParser

            /// <summary>
            /// Parse the element which is at the corresponding place in the array of bytes
            /// The elements are not parsed when the are directly asked because in order to be parsed,
            /// we need to know the DIF of every element
            /// </summary>
            public IFrameElementData[] Parse(byte[] frame, ref int? offset)
            {
                // Specific - se place at the start of the field read (inner bit field element)
                return Parse(frame, ref offset, true);
            }

            /// <summary>
            /// fromHeader true uses FrameElement.Parse, which skips the header bytes and handles
            /// the extra byte; false reads straight at the running position through ParseFromBloc.
            /// Each sub-element's mask is then tested against the value; for example value 0x05
            /// with masks 0x01, 0x02 and 0x04 gives true, false, true.
            /// </summary>
            public IFrameElementData[] Parse(byte[] frame, ref int? offset, bool fromHeader)
            {
                if (ErrorData(frame, ref offset))
                {
                    return Value(TEXT_ERROR);
                }

                // Without header, ParseFromBloc 
                IFrameElementData data = fromHeader ? base.Parse(frame, ref offset) : ParseFromBloc(frame, ref offset);

                // The converted value is reduced to an unsigned integer so the masks can be
                // applied.
                uint value = Utils.AsUint(data.Value);
                int count = elements.Count();
                var bitfields = new bool[count];
                for (int i = 0; i < count; i++)
                {
                    bitfields[i] = (value & elements.ElementAt(i).Mask) != 0;
                }
                return Value(bitfields);
            }
            #endregion
        }

        /// <summary>
        /// A typical element
        /// </summary>
        protected class FrameElementText : FrameElement, IFrameElementText
        {
            /// <summary>
            /// Number of bytes copied by Parse; the same count is given to the ASCIITransformer, so
            /// Length and DataParameter report it too.
            /// </summary>
            public int Length { get; protected set; }

            public FrameElementText(int pos, int length, string name, string shortName,
                         byte[] header, string format = null)
                : base(pos, new ASCIITransformer((byte)length, true), name, shortName, header, format)
            {
                Length = length;
            }

            /// <summary>
            /// Unlike FrameElement.Parse, the bytes are decoded directly as UTF-8 and not through
            /// the transformer, and Array.Copy throws if fewer than Length bytes remain after the
            /// start position.
            /// </summary>
            public override IFrameElementData Parse(byte[] frame, ref int? offset)
            {
                // Specific - se place at the start of the field read
                if (ErrorData(frame, ref offset))
                {
                    return new FrameElementData(this, TEXT_ERROR);
                }
                byte? vife = null;
                int position = Position(frame, ref offset, ref vife);
                var arr = new byte[Length];
                Array.Copy(frame, position, arr, 0, Length);
                return new FrameElementData(this, Encoding.UTF8.GetString(arr), arr, vife);
            }
        }

        /// <summary>
        /// Holds FrameElementUnit results; keeps the Vife of the underlying read but no raw bytes.
        /// </summary>
        protected class FrameElementUnitData : FrameElementData
        {
            public FrameElementUnitData(FrameElementUnit elem, double data, byte? vife)
                : base(elem, data, null, vife)
            {
            }

            /// <summary>
            /// The value is already scaled, and any format is ignored: the double is printed with
            /// its default ToString, or a single space when the element is not a FrameElementUnit.
            /// </summary>
            public override string ValueToString()
            {
                var param = this.param as FrameElementUnit;
                if (param != null)
                {
                    return Value.ToString();
                }
                return " ";
            }
        }

        /// <summary>
        /// Numeric element whose value is scaled by a power of ten taken from a byte in the frame.
        /// </summary>
        protected class FrameElementUnit : FrameElement, IFrameElementWhithParser
        {
            /// <summary>
            /// multiplierMask selects the bits that hold the exponent, the low four by default;
            /// multiplierPos is relative to the element position, and a negative value turns
            /// scaling off.
            /// </summary>
            readonly byte multiplierMask;
            readonly int multiplierPos;

            public FrameElementUnit(int pos, IDataTransformer trans, string name, string shortName, byte[] header,
                                       int multiplierPos, byte multiplierMask = 0xF, string format = null)
                : base(pos, trans, name, shortName, header, format)
            {
                this.multiplierPos = multiplierPos;
                this.multiplierMask = multiplierMask;
            }

            #region IFrameElementWhithParser

            public override IFrameElementData Parse(byte[] frame, ref int? offset)
            {
                // Specific - se place at the start of the field read
                if (ErrorData(frame, ref offset))
                {
                    return new FrameElementData(this, TEXT_ERROR);
                }
                int multiplier = 0;
                // The exponent is the masked byte minus 3. It is read before base.Parse, so the
                // offset has not yet been increased by an extra byte. Example: byte 0x15 with mask
                // 0x0F gives 5 - 3 = 2, so a read value of 42 becomes 4200; a masked 0 gives a
                // factor of 10^-3.
                if (multiplierPos >= 0)
                {
                    multiplier = (multiplierMask & frame[position + multiplierPos + (offset.HasValue ? offset.Value : 0)]) - 3;
                }
                IFrameElementData data = base.Parse(frame, ref offset);
                // The converted value is parsed again as a double with the current culture, so its
                // text must be numeric in that culture.
                double value = double.Parse(data.Value.ToString());
                return new FrameElementUnitData(this, value * Math.Pow(10, multiplier), data.Vife);
            }
            #endregion
        }


        /// <summary>
        /// Element coming from the Cyble data id
        /// </summary>
        /// <remarks>
        /// Used to create a field in the frame for an element which is not in the frame content
        /// </remarks>
        protected class FrameElementFromDataId : FrameElement, IFrameElementDataId
        {
            /// <summary>
            /// Key passed to GetData on the device object found for the frame's MiuId.
            /// </summary>
            public int DataId
            {
                get;
                private set;
            }

            /// <summary>
            /// No transformer is given, because the value never comes from frame bytes;
            /// FrameBase.Parse routes this type through the data-id branch, so FrameElement.Parse
            /// is never called with it.
            /// </summary>
            public FrameElementFromDataId(int pos, int dataId, string name, string shortName)
			 : base(pos, null, name, shortName)
            {
                DataId = dataId;
            }

            #region IFrameElementDataId

            /// <summary>
            /// Looks up the device object for miu; when none is found, or its data is null, the
            /// value is an empty string. A CybleData result is unwrapped to its Value, and any
            /// other object is stored as it is.
            /// </summary>
            public IFrameElementData Parse(string miu)
            {
                object value = null;
            ICyble instance = CybleManager.GetCyble(miu);

            if (instance != null)
            {
                    value = instance.GetData(DataId);
            }

            if (value == null)
                value = "";
                return new FrameElementData(this, value is CybleData ? (value as CybleData).Value : value);
            }
            #endregion
        }
        #endregion
         #endregion
    }
}
