/*
 * Abstract coordinator for device communication. Subclasses supply the driver, frame parsing,
 * command sending and block reads. The base class records the most recently built instance in
 * Instance. Initialize hands this manager to CybleManager and Sequencer before InitApplication
 * runs. The base also passes received and rejected frames to registered delegates, forwards
 * service start and stop to the driver, and appends parameter dumps to the parameters file as one
 * XML-like line per call.
 */
using Galrivan.RWCybleTool.Utils.Connection;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Galrivan.RWCybleTool.Utils.Frames
{
    public abstract class FrameManager : IFrameMng
    {
        /// <summary>
        /// May be null; the service methods then do nothing, and IsServiceStarted reports false.
        /// </summary>
        protected ICommands driver;
        protected abstract void InitApplication();
        public abstract Boolean SendCommand(ICyble miu, ICommandToSend cmd);
        public abstract void BatteryReplacement(ICyble miu, Boolean resetUsine);
        public abstract IFrame Parse(string id, IHeader header, byte[] control, byte[] frame, int rssi);
        public abstract IList<FrameBase.FrameDescription> GetListDescriptions();

        public abstract IFdr CybleFdr(string miu);
        public abstract Header CybleHeader(Byte[] data);
        public abstract void ConnectionReset();
        public abstract void Operation(string miu,Cmd operation);
        public abstract void Operation(ICyble miu, Cmd operation, object p);
        public abstract Boolean IsOperating(string miu);

        public delegate void DatasReceived(IFrame frame);

        private DatasReceived listeners;

        public delegate void WrongFrameReceived(string id, Int32 manufac, Byte version, Byte device);

        private WrongFrameReceived wrongFrameListeners;
        public abstract IEnumerable<IData> ReadMBusBlockSynchro(ICyble miu, List<byte> blocksFrame, bool sendFrame = false);
        public abstract IEnumerable<IDataParameter> ReadParameterBlockSynchro(ICyble miu, List<byte> blocksFrame, bool sendFrame = false);
        public abstract IEnumerable<IDataParameter> ReadParameterBlockFrame(ICyble miu, List<byte> blocksFrame);

        /// <summary>
        /// Set by every constructor, so the last manager built replaces any earlier one.
        /// </summary>
        public static FrameManager Instance { get; private set; }

        internal Connection.ICommands Driver { get { return driver; } }

        protected FrameManager()
        {
            Instance = this;
        }

        /// <summary>
        /// CybleManager and Sequencer receive this manager before the application-specific setup
        /// runs.
        /// </summary>
        protected void Initialize()
        {
            CybleManager.Initialize(this);
            Sequencer.Initialize(this);
            InitApplication();
        }

        public void AddListener(DatasReceived listener)
        {
            listeners += listener;
        }

        public void RemoveListener(DatasReceived listener)
        {
            listeners -= listener;
        }

        /// <summary>
        /// Calls every registered listener in subscription order on the caller's thread; with no
        /// listeners nothing happens.
        /// </summary>
        public void Send(IFrame frame, object parameters = null)
        {
            if (listeners != null)
                listeners(frame);
        }

        public void WrongFrameAddListener(WrongFrameReceived listern)
        {
            wrongFrameListeners += listern;
        }

        public void WrongFrameRemoveListener(WrongFrameReceived listern)
        {
            wrongFrameListeners -= listern;
        }

        /// <summary>
        /// Called with a frame's id, manufacturer, version and device values; with no listeners it
        /// does nothing.
        /// </summary>
        public void WrongFrameSend(string id, Int32 manufac, Byte version, Byte device)
        {
            if (wrongFrameListeners != null)
                wrongFrameListeners(id, manufac, version, device);
        }

        public String CurrentMiu { get; set; }

        public abstract Byte[] ReadIndexDatalog(ICyble miu, Int32 size);

        /// <summary>
        /// Static so that frame elements can read stored device data without a manager reference;
        /// the device is looked up by id through CybleManager.
        /// </summary>
        static public Object CybleData(string miu, Int32 id)
        {
            return CybleManager.GetCyble(miu).GetDataValue(id);
        }

        public void CybleReset(string miu)
        {
            CybleManager.Reset(miu);
        }

        public IFrame CybleFrame(String miu , Frame type)
        {
            return CybleManager.CybleFrame(miu, type);
        }

        public enum Norm
        {
            Info, Galrivan, MBus1_4, MBus, Dsmr2, Dsmr4, Oms, Unknown, En13757_3, Default, Wireless, Epfl, NormIEC13757_X_2004_07Compliant
        }

        public enum Frame
        {
            /// <summary>
            /// ConfigReadFrame is another name for ReadConfig and shares its value.
            /// </summary>
            Anyone, Ack, Basic, Enhanced, Info, Install, AppError, ReadConfig, WriteConfig, MBus, MBusBloc, NoOp, Last, Unlock, Lock, Scanning
            ,TestModeEnter, TestModeExit, ReadAnywhere, Data, MiuSelection, ConfigReadFrame = ReadConfig
        }

        public enum Request
        {
            End,
            Unknown,
            SndNke,
            Enhanced,
            Info,
            Install,
            UnInstall,
            ReadConfig,
            ReadBlock,
            WriteConfig,
            Basic,
            SelDefault,
            Unlock,
            Lock,
            PrimaryAddress,
            Date,
            SecondaryAddress,
            Baudrate,
            UseV2DefaultFrame,
            MediumWrite,
            ResetAlarms,
            ReqConfig,
            ReadAnywhere,
            Test116
        }

        #region Service communication

        public void StopService()
        {
            if (driver != null)
            {
                driver.StopService();
            }
        }

        public void StartService()
        {
            if (driver != null)
            {
                driver.StartService();
            }
        }

        public bool IsServiceStarted()
        {
            return driver != null && driver.IsServiceStarted();
        }

        #endregion

        #region WriteToFile

        /// <summary>
        /// A null or empty list is only logged. Otherwise one line is appended with a Cyble element
        /// built from the device's ToString, the current date in the current culture, the user
        /// name, one dump per parameter and a closing tag. Repeated calls add lines, so the file is
        /// a sequence of records rather than one document with a single root.
        /// </summary>
        static public void WriteToFile(ICyble miu, IList<IDataParameter> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                Log(Logger.Level.Info, "-> no parameters to write !");
                return;
            }

            DateTime date = DateTime.Now;

            string pathFile = Configuration.ParametersFilePath;
            Log(Logger.Level.Debug, String.Format("WriteToFile Cyble configuration {0}", pathFile));
            // In append mode StreamWriter creates the file if it does not exist yet.
            using (var file = new StreamWriter(pathFile, true))
            {
                var build = new StringBuilder(String.Format("<Cyble Id=\"{0}\" > ", miu));
                build.Append(String.Format("<FrameDate value=\"{0}\" /> ", date));
                build.Append(String.Format("<User value=\"{0}\" /> ", Configuration.UserName));
                foreach (IDataParameter param in parameters)
                {
                    build.Append(Galrivan.RWCybleTool.Utils.Export.XmlDumperManager.GetInstance().Dump(miu.ProductType, param));
                }
                build.Append(" </Cyble>");
                file.WriteLine(build.ToString());
            }
            Log(Logger.Level.Debug, String.Format("WriteToFile Ended"));
        }

        /// <summary>
        /// Writes the same one-line record as the list overload, with the source's ToXml output as
        /// the body.
        /// </summary>
        static public void WriteToFile(ICyble miu, IToXml src)
        {
            if (src == null)
            {
                Log(Logger.Level.Info, "-> no parameters to write !");
                return;
            }

            DateTime date = DateTime.Now;

            string pathFile = Configuration.ParametersFilePath;
            Log(Logger.Level.Debug, $"WriteToFile Cyble configuration {pathFile}");
            using (var file = new StreamWriter(pathFile, true))
            {
                var build = new StringBuilder($"<Cyble Id=\"{miu}\" > ");
                build.Append($"<FrameDate value=\"{date}\" /> ");
                build.Append($"<User value=\"{Configuration.UserName}\" /> ");
                build.Append(src.ToXml());
                build.Append(" </Cyble>");
                file.WriteLine(build.ToString());
            }
            Log(Logger.Level.Debug, "WriteToFile Ended");
        }

        #endregion

        #region Log methode

        /// <summary>
        /// Prefixes the message with "FrameManager " and logs it under the Sequencer module.
        /// </summary>
        static private void Log(Logger.Level level, string msg)
        {
            string id = "FrameManager " + msg;
            Logger.Instance.Log(Logger.Module.Sequencer, level, id);
        }

        #endregion

        public enum Cmd
        {
            Exchange,
            EndExchange,
            Install,
            UnInstall,
            Unlock,
            ReadConfig,
            WriteConfig,
            Basic,
            Info,
            PrimaryAddress,
            Date,
            SecondaryAddress,
            Baudrate,
            Standard,
            Fdr,
            UseV2DefaultFrame,
            MediumWrite,
            ResetAlarms,
            SelectedFrame,
            ActiveEncryption,
            Test116,

            /// <summary>
            /// The upper-case names are aliases that share the values of the members they name.
            /// </summary>
            END = EndExchange,
            UNINSTALL = UnInstall,
            INIT = Install,
            COMMUNICATION = Exchange,
            INFO = Info,
            SELECTED_FRAME = SelectedFrame,
            STANDARD = Standard,
            ACTIVATION_ENCRYPTION = ActiveEncryption,
            UNLOCK = Unlock,
            READ_CONFIG = ReadConfig,
            WRITE_CONFIG = WriteConfig
        }

    }
}
