namespace Galrivan.RWCybleTool.Utils.Cyble
{
    using Galrivan.RWCybleTool.Utils.Alarm;
    using Galrivan.RWCybleTool.Utils.Frames;
    using Galrivan.RWCybleTool.Utils.Product;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Cyble Class
    /// </summary>
    public class Cyble : ICyble
    {
        /// <summary>
        /// Max Retry for error management
        /// </summary>
        private const int MaxRetry = 5;

        /// <summary>
        /// All alarms
        /// </summary>
        private readonly List<EAlarmType> alarms;

        /// <summary>
        /// Manager of all Cyble data
        /// </summary>
        private readonly Dictionary<int, CybleData> dataMngt;

        /// <summary>
        /// Interface IFrameDictionary
        /// </summary>
        private readonly IFrameDictionary frames;

        /// <summary>
        /// Manager of all Cyble info data
        /// </summary>
        private readonly Dictionary<int, CybleData> infoDataMngt;

        /// <summary>
        /// Nb errors counter if no AckFrame
        /// </summary>
        private int nbErrors;

        #region Constructors         
        /// <summary>
        /// Initializes a new instance of the <see cref="Cyble"/> class.
        /// </summary>
        /// <param name="id">Id of Cyble (string Id AAA-000-000)</param>
        /// <param name="manufac">Manufacturer Cyble</param>
        /// <param name="version">Cyble Version</param>
        /// <param name="device">Cyble Type (MBus, Zb ...)</param>
        public Cyble(string id, int manufac, byte version, byte device)
        {
            // The two data dictionaries are keyed by data id; info frames fill infoDataMngt and
            // all other data frames fill dataMngt, so the same id can live in both.
            infoDataMngt = new Dictionary<int, CybleData>();
            dataMngt = new Dictionary<int, CybleData>();
            frames = FrameDictionary.Create();
            alarms = new List<EAlarmType>();

            // Manufacturer is stored as three letters decoded from the packed code, while
            // MiuAddress keeps the raw integer.
            this.Id = id;
            this.Manufacturer = ManufacturerCode(manufac);
            this.MiuAddress = new Address(id, manufac, version, device);
            this.IsBasic = false;
            this.Status = State.New;
            this.Meter = string.Empty;
            // Defaults to MBus; the chained constructors overwrite Norm after this body has run.
            this.Norm = FrameManager.Norm.MBus;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cyble"/> class.
        /// </summary>
        /// <param name="id">Id of Cyble (string Id AAA-000-000)</param>
        /// <param name="header">Cyble header</param>
        /// <param name="type">Cyble Product Type</param>
        /// <param name="norm">Cyble Norm</param>
        public Cyble(string id, Header header, ProductType type, FrameManager.Norm norm)
            : this(id, header.Manufacturer, header.Version, header.Device)
        {
            this.ProductType = type;
            this.Norm = norm;
            // The profile is looked up only after ProductType and Norm are assigned, because it is
            // chosen from both values.
            this.ProductProfile = UtilsFactory.GetProduct(ProductType, Norm);
            this.MBusAddress = new MBusAddress(header);
            this.Meter = header.Meter;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Cyble"/> class.
        /// </summary>
        /// <param name="id">Id of Cyble (string Id AAA-000-000)</param>
        /// <param name="header">Cyble header</param>
        public Cyble(string id, Header header)
            : this(id, header.Manufacturer, header.Version, header.Device)
        {
            // Product type and norm are derived from the header version and manufacturer before
            // the profile lookup, which depends on both.
            this.ProductType = ProductHelper.VersionToProduct(header.Version, header.Manufacturer);
            this.Norm = ProductHelper.VersionToNorm(header.Version, header.Manufacturer);
            this.ProductProfile = UtilsFactory.GetProduct(ProductType, Norm);
            this.MBusAddress = new MBusAddress(header);
            this.Meter = header.Meter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cyble"/> class.
        /// </summary>
        /// <param name="id">Id of Cyble (string Id AAA-000-000)</param>
        /// <param name="manufac">Manufacturer Cyble</param>
        /// <param name="version">Cyble Version</param>
        /// <param name="device">Cyble Type (MBus, Zb ...)</param>
        /// <param name="type">Cyble Product</param>
        public Cyble(string id, int manufac, byte version, byte device, ProductType type, FrameManager.Norm norm)
            : this(id, manufac, version, device)
        {
            this.ProductType = type;
            this.Norm = norm;
            // MBusAddress is left null by this constructor and by the four-argument one; only the
            // header-based constructors set it.
            this.ProductProfile = UtilsFactory.GetProduct(ProductType, Norm);
        }
        #endregion Constructors

        #region Enums
        /// <summary>
        /// Addddress class
        /// </summary>
        public class Address
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Address"/> class.
            /// </summary>
            /// <param name="id">Id of Address (string Id AAA-000-000)</param>
            /// <param name="manufacturer">Manufacturier</param>
            /// <param name="version">Version</param>
            /// <param name="device">Add device</param>
            public Address(string id, int manufacturer, byte version, byte device)
            {
                this.Id = id;
                this.Manufacturer = manufacturer;
                this.Version = version;
                this.Device = device;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Address"/> class.
            /// </summary>
            /// <param name="address">Address of cyble</param>
            public Address(Address address)
                : this(address.Id, address.Manufacturer, address.Version, address.Device)
            {
            }

            /// <summary>
            /// Gets Id (for mbus meter its serial number)
            /// </summary>
            public string Id { get; private set; }

            /// <summary>
            /// Gets Manufacturer Code
            /// </summary>
            public int Manufacturer { get; private set; }

            /// <summary>
            /// Gets Version (for mbus meter its firmware version)
            /// </summary>
            public byte Version { get; private set; }

            /// <summary>
            /// Gets or sets DeviceCable type (MBus, Zb ...)/Meter type (info_SpecificExtension)
            /// </summary>
            public byte Device { get; internal set; }
        }

        /// <summary>
        /// Operation enum
        /// </summary>
        public enum Operation
        {
            /// <summary>
            /// Create Operation
            /// </summary>
            Create = 0,

            /// <summary>
            /// Update Operation
            /// </summary>
            Update = 1,

            /// <summary>
            /// Remove Operation
            /// </summary>
            Remove = 2,

            /// <summary>
            /// Clear List Operation
            /// </summary>
            ClearList = 3,

            /// <summary>
            /// Check type Operation
            /// </summary>
            Check = 4
        }

        /// <summary>
        /// Cyble State
        /// </summary>
        public enum State
        {
            /// <summary>
            /// New
            /// </summary>
            New,

            /// <summary>
            /// In Wait validation
            /// </summary>
            WaitValidation,

            /// <summary>
            /// Enable
            /// </summary>
            Enable,

            /// <summary>
            /// In Error
            /// </summary>
            Error,

            /// <summary>
            /// Disable
            /// </summary>
            Disable
        }
        #endregion Enums

        /// <summary>
        /// Set once at construction; ToString and the XML export both print this value.
        /// </summary>
        public string Id { get; private set; }

        public Address MiuAddress { get; private set; }

        public IMBusAddress MBusAddress { get; private set; }

        public string Manufacturer { get; private set; }

        public string Meter { get; private set; }

        /// <summary>
        /// Stays null until a frame carries a non-empty meter name and a meter address.
        /// </summary>
        public Address MeterAddress { get; private set; }

        public ProductType ProductType { get; private set; }

        public IProductProfile ProductProfile { get; private set; }

        public FrameManager.Norm Norm { get; private set; }

        /// <summary>
        /// Once set to true by a frame, only a new instance makes it false again; Reset does not
        /// clear it.
        /// </summary>
        public bool IsBasic { get; private set; }

        public State Status { get; internal set; }

        /// <summary>
        /// Manufacturer Code to String
        /// </summary>
        /// <param name="id">Id of Manufacturer</param>
        /// <returns>Manufac String</returns>
        public static string ManufacturerCode(int id)
        {
            // The code is packed as three 5-bit letters, each offset by 64 so that 1 maps to 'A'.
            // Example: 0x0421 = (1<<10)|(1<<5)|1 gives "AAA". A 5-bit value of 0 gives '@'.
            char[] name = { '\0', '\0', '\0' };
            name[2] = (char)((id & 0x1F) + 64);
            name[1] = (char)(((id >> 5) & 0x1F) + 64);
            name[0] = (char)(((id >> 10) & 0x001F) + 64);
            return new string(name);
        }

        /// <summary>
        /// Id Cyble to string
        /// </summary>
        /// <returns>The Id</returns>
        public override string ToString()
        {
            return Id;
        }

        #region Internal methods
        /// <summary>
        /// Reset Cyble Frames all data all alarms...
        /// </summary>
        internal void Reset()
        {
            // Clears errors, frames, alarms and both data stores, but keeps identity, addresses,
            // Meter, Norm and IsBasic.
            this.nbErrors = 0;
            this.Status = State.New;
            this.frames.Clear();
            this.alarms.Clear();
            this.dataMngt.Clear();
            this.infoDataMngt.Clear();
        }

        /// <summary>
        /// Cyble Received a new Frame
        /// </summary>
        /// <param name="frame">Received Frame</param>
        internal void ReceivedFrame(IFrame frame)
        {
            if (frame == null)
            {
                return;
            }

            // Every non-null frame is stored, whether or not it is a data frame.
            frames.Add(frame);
            // A data frame is handled only by the data path; the base-frame path, with its IsBasic
            // and device updates, runs only for frames that are not data frames.
            if (this.Frame(frame as IDataFrame))
            {
                return;
            }

            this.Frame(frame as IFrameBase);
        }

        /// <summary>
        /// Frame Cyble Received a new Base Frame
        /// </summary>
        /// <param name="frame">Received Base Frame</param>
        private void Frame(IFrameBase frame)
        {
            if (frame == null)
            {
                return;
            }

            AlarmsFromFrame(frame);
            FrameToIsBasic(frame);
            FromHeader(frame);
            UpdateFromHeader(frame);
        }

        /// <summary>
        /// Data Frame Cyble Received a new Frame
        /// </summary>
        /// <param name="frame">Received Frame</param>
        /// <returns>result of operation</returns>
        private bool Frame(IDataFrame frame)
        {
            if (frame == null)
            {
                return false;
            }

            // Info frames go to their own store so their values do not overwrite regular data with
            // the same id.
            var mngt = frame.Frame == FrameManager.Frame.Info ? infoDataMngt : dataMngt;
            foreach (var data in frame.GetData())
            {
                Data(data, mngt);
            }

            var frameBase = frame as IFrameBase;
            // The cast gives null when a data frame is not also a base frame, and both callees
            // return early on null.
            AlarmsFromFrame(frameBase);
            FromHeader(frameBase);

            return true;
        }

        /// <summary>
        /// Manage Data in 
        /// </summary>
        /// <param name="data">Parameter for Data Dictionary</param>
        /// <param name="dictionary">Management Data Dictionary</param>
        private static void Data(IData data, IDictionary<int, CybleData> dictionary)
        {
            // The first value seen for an id creates the entry; later values update it in place,
            // so the entry keeps its identity.
            if(!dictionary.ContainsKey(data.Id))
            {
                dictionary.Add(data.Id, new CybleData(data));
            }
            else
            {
                dictionary[data.Id].Update(data);
            }
        }

        /// <summary>
        /// Manage All Alarms 
        /// </summary>
        /// <param name="frame">the frame</param>
        private void AlarmsFromFrame(IFrameBase frame)
        {
            if (frame == null)
            {
                return;
            }

            // Clear Alarms
            foreach (var elem in frame.AllAlarms)
            {
                // Every copy is removed, because the list can hold duplicates when AddRange runs
                // on repeated pending alarms.
                while (alarms.Exists(arg => arg == elem))
                {
                    alarms.Remove(elem);
                }
            }

            // Add PendingAlarms
            this.alarms.AddRange(frame.PendingAlarms);
        }

        /// <summary>
        /// Get Data Value using Id
        /// </summary>
        /// <param name="id">Data Id</param>
        /// <returns>Data value</returns>
        public object GetDataValue(int id)
        {
            // Regular data takes precedence over info data when both stores hold the same id.
            if (dataMngt.ContainsKey(id))
            {
                return dataMngt[id].Value;
            }

            return infoDataMngt.ContainsKey(id) ? infoDataMngt[id].Value : null;
        }

        /// <summary>
        /// Get Data using Id
        /// </summary>
        /// <param name="id">Data Id</param>
        /// <returns>Data CybleData</returns>
        public CybleData GetData(int id)
        {
            if (dataMngt.ContainsKey(id))
            {
                return dataMngt[id];
            }

            return infoDataMngt.ContainsKey(id) ? infoDataMngt[id] : null;
        }

        /// <summary>
        /// Add Data Management
        /// </summary>
        /// <param name="id">int Id</param>
        /// <param name="value">object parameter</param>
        /// <param name="name">Name of parameter</param>
        public void DataAdd(int id, object value, string name = null)
        {
            // An existing id is left unchanged; the overload below updates it instead.
            if (!dataMngt.ContainsKey(id))
            {
                dataMngt.Add(id, new CybleData(id, value, name));
            }
        }

        /// <summary>
        /// Add Data Management
        /// </summary>
        /// <param name="param">IData parameter</param>
        public void DataAdd(IData param)
        {
            if (!dataMngt.ContainsKey(param.Id))
            {
                dataMngt.Add(param.Id, new CybleData(param.Id, param.Value, param.Name));
            }
            else
            {
                DataUpdate(param.Id, param.Value);
            }
        }

        /// <summary>
        /// To Update Data Management
        /// </summary>
        /// <param name="id">int Id</param>
        /// <param name="value">Object parameter</param>
        /// <returns>result of operation</returns>
        public bool DataUpdate(int id, object value)
        {
            // Short-circuits: info data is updated only when the id is absent from regular data.
            return DataUpdate(id, value, dataMngt) || DataUpdate(id, value, infoDataMngt);
        }

        /// <summary>
        /// Update Data in a management dictionary
        /// </summary>
        /// <param name="id">int Id</param>
        /// <param name="value">Object parameter</param>
        /// <param name="dictionary">Management Data Dictionary</param>
        /// <returns>result of operation</returns>
        private bool DataUpdate(int id, object value, IDictionary<int, CybleData> dictionary)
        {
            if (!dictionary.ContainsKey(id))
            {
                return false;
            }

            var data = dictionary[id];
            // The existing name is carried into the new value, so an update never renames an
            // entry.
            data.Update(new CybleData(id, value, data.Name));
            // Writing a Norm-typed value also switches this module's Norm; the ProductProfile is
            // not recomputed.
            if (value is FrameManager.Norm)
            {
                Norm = (FrameManager.Norm)value;
            }

            return true;
        }
        #endregion Internal methods

        #region Protected methods
        /// <summary>
        /// Manage From Header
        /// </summary>
        /// <param name="frm">FrameBase parameter the frame</param>
        protected virtual void FromHeader(IFrameBase frm)
        {
            if(frm == null || string.IsNullOrEmpty(frm.Meter))
            {
                return;
            }

            Meter = frm.Meter;
            var address = frm.MeterAddress;
            if(address == null)
            {
                return;
            }

            // A new Address is built only when a field differs, so an unchanged address keeps its
            // object. It is a copy, so later Device edits do not affect the frame's address.
            if (MeterAddress == null || address.Id != MeterAddress.Id || address.Manufacturer != MeterAddress.Manufacturer || address.Version != MeterAddress.Version || address.Device != MeterAddress.Device)
            {
                MeterAddress = new Address(frm.MeterAddress);
            }
        }
        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Update From Header
        /// </summary>
        /// <param name="frame">Received Frame</param>
        private void UpdateFromHeader(IFrameBase frame)
        {
            // The device is taken only from config frames whose header and address both pass
            // validation.
            if (frame is IFrameConfigBase header && frame.IsHeaderValide() && frame.IsAddressValide)
            {
                this.MiuAddress.Device = header.Device;
                if(this.MeterAddress != null)
                {
                    this.MeterAddress.Device = header.Device;
                }
            }
        }


        /// <summary>
        /// Manage to check if cyble is basic
        /// </summary>
        /// <param name="frame">Frame One Way</param>
        internal void FrameToIsBasic(IFrame frame)
        {
            var baseFrame = frame as IFrameBase;
            if (baseFrame == null)
            {
                return;
            }

            if (!baseFrame.IsBasicCyble())
            {
                return;
            }

            this.IsBasic = true;
            Logger.Instance.Log(Logger.Module.Cybles, Logger.Level.Debug, string.Format(CultureInfo.InvariantCulture, "FrameToIsBasic(frame)-> Cyble IsBasic [{0}] Frame - {1} {2}", Id, frame.MiuId, frame.Frame));
        }

        /// <summary>
        /// Get Last Frame regarding Frame Type
        /// </summary>
        /// <param name="type">Frame Type</param>
        /// <returns>The Last frame</returns>
        internal IFrame Frame(FrameManager.Frame type)
        {
            return this.frames.Last(type);
        }

        /// <summary>
        /// Received Frame Management
        /// </summary>
        /// <param name="valid">true if valid</param>
        internal void ReceivedFrame(bool valid)
        {
            if (valid)
            {
                nbErrors = 0;
                Status = State.Enable;
                return;
            }

            // Needs MaxRetry+1 invalid receptions in a row before the state becomes Error. A
            // single valid frame resets the count and sets the state to Enable.
            if (nbErrors < MaxRetry)
            {
                nbErrors++;
                return;
            }

            Status = State.Error;
        }

        /// <summary>
        /// Clear Alarms due to SetAlarmAck
        /// </summary>
        /// <param name="elems">List of Clear Alarms</param>
        internal void Clear(IEnumerable<EAlarmType> elems)
        {
            foreach (var elem in elems)
            {
                // Removes only the first copy of each alarm, unlike the frame path, which removes
                // every copy.
                if (this.alarms.Exists(arg => arg == elem))
                {
                    this.alarms.Remove(elem);
                }
            }
        }

        /// <summary>
        /// Add Alarms
        /// </summary>
        /// <param name="elems">List of Alarms</param>
        internal void Add(IEnumerable<EAlarmType> elems)
        {
            foreach (var elem in elems)
            {
                // Adds only alarms not already present; AlarmsFromFrame does not make this check.
                if (!this.alarms.Exists(arg => arg == elem))
                {
                    this.alarms.Add(elem);
                }
            }
        }

        /// <summary>
        /// Gets All alarms
        /// </summary>
        public IEnumerable<EAlarmType> Alarms
        {
            get
            {
                // A read-only wrapper over the live list, so callers see later changes but cannot
                // modify it.
                return this.alarms.AsReadOnly();
            }
        }
        #endregion Private methods

        /// <summary>
        /// Name To Xml
        /// </summary>
        /// <returns>Cyble XML Name</returns>
        internal string NameToXml()
        {
            // Values are inserted without XML escaping. Medium is the raw device byte of the
            // module address.
            return string.Format(CultureInfo.InvariantCulture, "<Cyble Id=\"{0}\" Type=\"{1}\" Manufacturer=\"{2}\" Medium=\"{3}\" >", this.Id, this.ProductType, this.Manufacturer, this.MiuAddress.Device);
        }

        /// <summary>
        /// To XML Frames
        /// </summary>
        /// <param name="indent">Indentation in XML</param>
        /// <returns>Cyble XML Data</returns>
        internal string ToXml(string indent)
        {
            StringBuilder ret = null;

            // The closing tags are added in finally, so the output stays balanced even when frame
            // serialisation throws, and an <Error/> marker is placed before them.
            try
            {
                // Frames
                ret = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "{0}{1} <Frames> ", indent, this.NameToXml()));

                // -- Frame XML
                ret.Append(this.ToXmlUnprotected(indent));
            }
            catch (Exception ex)
            {
                Logger.Instance.Debug("Cyble.ToXml - Exception " + ex.Message);
                if (ret != null)
                {
                    ret.Append("\n\t" + indent + "<Error/>");
                }
            }
            finally
            {
                if (ret != null)
                {
                    ret.Append("\n" + indent + "</Frames> </Cyble>");
                }
            }

            return (ret != null) ? ret.ToString() : string.Empty;
        }

        /// <summary>
        /// Unprotected Frame Management
        /// </summary>
        /// <param name="indent">Indent space</param>
        /// <returns>XML Frame list</returns>
        private string ToXmlUnprotected(string indent)
        {
            StringBuilder ret = new StringBuilder();
            foreach (var value in this.frames.Values)
            {
                // Only FrameBase instances are exported; other frame types are skipped without
                // notice.
                var frm = value as FrameBase;
                if (frm != null)
                {
                    ret.Append("\n\t" + indent + frm.ToXml(this.ProductType));
                }
            }

            return ret.ToString();
        }
    }
}
