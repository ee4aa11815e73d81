/*
 * Loads, holds and saves the program settings as static properties backed by an XML file of
 * appSettings "add" entries in a shared data folder. The static constructor resets the culture and
 * builds that file from the appSettings section of the application's own config file when no copy
 * exists there. It then loads the file into the shared doc. Initialize must then be called to read
 * each key through Find into the properties, falling back to a fixed default whenever a key is
 * missing or cannot be parsed. SaveConfigFile writes the properties back into doc through Update
 * and saves it. The log file names are built from the configured prefixes plus a timestamp, and
 * FilePathTry places them under StoragePath.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using System.Windows;
using System.Xml;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.Utils
{
    /// <summary>
    /// Behavior of the program
    /// </summary>
    public static class Configuration
    {
        public delegate void EventHandler(object sender, EventArgs e);

        /// <summary>
        /// Exposed only through MaxRetry; this class does not use the value itself.
        /// </summary>
        private const int MAX_RETRY = 3;

        // Bat path file of the user configuration
        readonly static string pathFile;

        // Xml document
        static XmlDocument doc;

        #region Connection Method

        /// <summary>
        /// Raw text of the ComPort key, kept as read; empty when the key cannot be read.
        /// </summary>
        public static string ComPorts { get; set; }

        /// <summary>
        /// Falls back to RepeaterUSB when the ConnectorTypes key is missing or cannot be parsed as
        /// the enum.
        /// </summary>
        public static ConfigConnectorType ConnectorType { get; set; }

        /// <summary>
        /// Set to false by every Initialize and never written to the file.
        /// </summary>
        public static bool IsBuffered { get; set; }

        /// <summary>
        /// Falls back to 500 when the TimeoutResponse key is missing or not an integer.
        /// </summary>
        public static int TimeoutResponse { get; set; }

        /// <summary>
        /// Falls back to 2000 when the TimeoutReadFrame key is missing or not an integer.
        /// </summary>
        public static int TimeoutReadFrame { get; set; }

        #endregion Connection Method

        #region Connection Settings

        public static ConfigConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Falls back to 1 when the key is missing or not an integer.
        /// </summary>
        public static int PrimaryAddress { get; set; }

        public static int SecondaryAddress { get; set; }

        public static ConfigScanningMode ScanningMode { get; set; }

        /// <summary>
        /// Falls back to true when the ScanAllPorts key is missing or not "True" or "False".
        /// </summary>
        public static bool ScanAllPorts { get; set; }

        /// <summary>
        /// Never below 0 after Initialize; see the clamp where it is read.
        /// </summary>
        public static int ScanFromPort { get; set; }

        /// <summary>
        /// Never above 250 after Initialize; see the clamp where it is read.
        /// </summary>
        public static int ScanToPort { get; set; }

        /// <summary>
        /// A value of Default is not stored: SaveConfigFile removes the Rate key, and the next
        /// Initialize then finds no key and uses All.
        /// </summary>
        public static ConfigBaudrate Rate { get; set; }

        public static int MaxRetry => MAX_RETRY;
        #endregion Connection Settings

        #region Connection Security

        /// <summary>
        /// Keeps only the folder part of a key file path, so "dir\a.key" gives "dir". Null or empty
        /// input leaves KeysDirectory unchanged. The new value reaches the file only through
        /// SaveKeyDirectoryInConfigFile or SaveConfigFile.
        /// </summary>
        public static void SetDirectoryKeyFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            KeysDirectory = Path.GetDirectoryName(path);
        }
        #endregion Connection Security

        #region Parameters

        /// <summary>
        /// Only stored here; the thread culture follows it only when SetCulture is called.
        /// </summary>
        public static CultureInfo Language { get; set; }

        public static bool UseDaylightSavingTime { get; set; }

        public static bool NineDigitsVolume { get; set; }

        /// <summary>
        /// Empty when the StoragePath key cannot be read, in which case FilePathTry fails, because
        /// Directory.CreateDirectory rejects an empty path.
        /// </summary>
        public static string StoragePath { get; set; }

        public static string ReadingPrefixFile { get; set; }

        public static string ParametersPrefixFile { get; set; }

        /// <summary>
        /// Falls back to 30 when the PurgeNbDays key is missing or not an integer.
        /// </summary>
        public static int PurgeNbDays { get; set; }

        public static string KeysDirectory { get; set; }

        public static string StartupPath { get; set; }

        public static bool AutoLoadingKeysFile { get; set; }

        /// <summary>
        /// Falls back to true when unreadable. It is read by Initialize but not written by
        /// SaveConfigFile, so the file keeps its previous entry.
        /// </summary>
        public static bool MultiCyble { get; set; }

        #endregion Parameters

        /// <summary>
        /// Main is never stored: SaveConfigFile removes the InitialView key for it, and a missing
        /// key reads back as Main.
        /// </summary>
        public static ConfigInitialView InitialView { get; set; }

        public static string ReadingLogFile { get; set; }

        public static string ParametersLogFile { get; set; }

        /// <summary>
        /// Not read from the file; Initialize always sets it to "user".
        /// </summary>
        public static string UserName { get; set; }

        /// <summary>
        /// Parity, Bits, StopBit and FlowControl fall back to Default when unreadable, and
        /// SaveConfigFile leaves their file entries untouched.
        /// </summary>
        public static ConfigParity Parity { get; set; }

        public static ConfigBits Bits { get; set; }

        public static ConfigStopBit StopBit { get; set; }

        public static ConfigFlowControl FlowControl { get; set; }

        /// <summary>
        /// Obsolete
        /// </summary>
        public static int LineDecorator { get; private set; }

        /// <summary>
        /// Obsolete Integrator only
        /// </summary>
        public static bool IntelisContinuousWater { get; set; }

        /// <summary>
        /// Obsolete - Intelis only option
        /// </summary>
        public static bool IntelisIgnoreReversedMeter { get; set; }

        /// <summary>
        /// Recomputed on every access, so each read may create StoragePath and may throw
        /// MessageException. The timestamp in the name is the one fixed by the last
        /// InitReadingLogPath call.
        /// </summary>
        public static string ReadingFilePath => FilePathTry(ReadingLogFile);

        /// <summary>
        /// Same as ReadingFilePath, using the name set by InitParameterLogPath.
        /// </summary>
        public static string ParametersFilePath => FilePathTry(ParametersLogFile);

        /// <summary>
        /// Init the thread culture language from the Configuration
        /// </summary>
        public static void SetCulture()
        {
            var ci = Language;  // store this to be faster
            Thread.CurrentThread.CurrentCulture = ci;    // used for csv separator "," or ";"
            Thread.CurrentThread.CurrentUICulture = ci;  // used for error message exception
        }

        /// <summary>
        /// Ensures StoragePath exists, then joins it with the given file name. Any failure, such as
        /// an empty StoragePath, is first sent to the error listeners and then rethrown as
        /// MessageException with the original exception inside.
        /// </summary>
        public static string FilePathTry(string prefix)
        {
            try
            {
                var path = StoragePath;
                // Create directory if needed
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return Path.Combine(path, prefix);
            }
            catch (Exception e)
            {
                Logger.ErrorSend(ResxStrings.Creating + " " + e.Message);
                throw new MessageException(e.Message, e);
            }
        }

        /// <summary>
        /// Runs once, on first use of the class, and does not call Initialize. Any failure shows a
        /// UI message, logs it, and leaves pathFile empty and doc null. After that, every Find
        /// throws, so Initialize uses defaults, and SaveConfigFile only logs an error.
        /// </summary>
        static Configuration()
        {
            try
            {
                // Done first so that Language and the thread culture are set even when loading
                // fails.
                Reset();
                Log(Logger.Level.Debug, "Configuration -> OpenExeConfiguration");
                // Config system file
                System.Configuration.Configuration config =
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // Get the directory name of user settings file.
                var path = StorageDirectory();
                Log(Logger.Level.Debug, "Configuration -> CreateDirectory");
                // Does nothing if the folder already exists.
                Directory.CreateDirectory(path);

                // Create the user settings file path.
                var fileName = Path.GetFileName(config.FilePath);
                // Path.GetFileName returns null only for a null path; the method then stops with
                // pathFile unassigned and doc still null.
                if (fileName == null) return;
                // The user copy has the same file name as the executable's config file but lives
                // in the shared folder.
                pathFile = Path.Combine(path, fileName);
                Log(Logger.Level.Debug, $"Configuration -> pathFile[{pathFile}]");
                ConfigurationFile(config);
            }
            catch (Exception e)
            {
                Logger.UIMessage(ResxStrings.LoadingConfigurationError + " : " + e.Message);
                Log(Logger.Level.Error, "::Configuration Error " + e.Message);
                pathFile = string.Empty;
                doc = null;
            }
        }

        /// <summary>
        /// Clears KeysDirectory, sets LineDecorator to 3, and applies the en culture to the calling
        /// thread. Initialize later replaces these values, for example with LineDecorator 1 when
        /// its key is missing.
        /// </summary>
        public static void Reset()
        {
            KeysDirectory = string.Empty;
            LineDecorator = 3;
            Language = CultureInfo.CreateSpecificCulture("en");
            SetCulture();
        }

        /// <summary>
        /// A fixed subfolder of the all-users application data folder; the static constructor
        /// creates it when missing.
        /// </summary>
        public static string StorageDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Galrivan\M-Bus Field Tool");
        }

        /// <summary>
        /// Builds the user copy only when it is absent, then loads it in every case.
        /// </summary>
        private static void ConfigurationFile(System.Configuration.Configuration config)
        {
            // If not exists create default configuration file
            if (!File.Exists(pathFile))
            {
                Log(Logger.Level.Debug, "Configuration -> !File.Exists(pathFile)");
                CreateDefaultConfigFile(config.FilePath, pathFile);
            }

            ConfigurationTryTry(config);
        }

        /// <summary>
        /// If loading fails, for example because the XML is invalid, the user may rebuild the file.
        /// A refusal leaves doc as an empty document, so every Find throws and defaults apply.
        /// Accepting leaves doc as the rebuilt document, so no reload is needed. Errors from the
        /// rebuild reach the static constructor's handler.
        /// </summary>
        private static void ConfigurationTryTry(System.Configuration.Configuration config)
        {
            try
            {
                // Assigned before Load, so a failed load leaves doc empty but not null.
                doc = new XmlDocument();
                doc.Load(pathFile);
            }
            catch
            {
                if (AskCreateDefaultConfigFile())
                    CreateDefaultConfigFile(config.FilePath, pathFile);
            }
        }

        /// <summary>
        /// Asks the user to rebuild a settings file that cannot be read; apart from the loading so
        /// that only the question needs the WPF assemblies.
        /// </summary>
        private static bool AskCreateDefaultConfigFile()
        {
            return MessageBox.Show(ResxStrings.ConfigurationFileIsWrong,
                    ResxStrings.WouldYouWantToCreateADefaultConfigurationFile + " ?",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK;
        }

        /// <summary>
        /// Copies the inner XML of the first appSettings element of configFilePath into a fresh
        /// document held in doc. It saves that document to pathFile and then grants modify rights
        /// on path; the constructor passes pathFile as path. If the source has no appSettings, the
        /// indexer yields null and the new appSettings stays empty. Load or save errors are logged
        /// and rethrown, and then no rights are set.
        /// </summary>
        internal static void CreateDefaultConfigFile(string configFilePath, string path)
        {
            try
            {
                var docApp = new XmlDocument();
                docApp.Load(configFilePath);
                InitXmlDocument(docApp.GetElementsByTagName("appSettings")[0]);
                // Saves the document InitXmlDocument has just built, which replaces any document
                // loaded before.
                doc.Save(pathFile);
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error,
                    $"Configuration->CreateDefaultConfigFile - Create AllUsers config file {e.Message}");
                throw;
            }

            FileRigthSecurity(path);
        }

        /// <summary>
        /// Produces an XML declaration followed by configuration/appSettings, filled with the given
        /// node's children when one is passed.
        /// </summary>
        private static void InitXmlDocument(XmlNode appSettings = null)
        {
            doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            var node = doc.CreateElement("configuration");
            doc.AppendChild(node);
            var childNode = doc.CreateElement("appSettings");
            node.AppendChild(childNode);
            if (appSettings != null)
                childNode.InnerXml = appSettings.InnerXml;
        }

        /// <summary>
        /// Adds an allow rule giving the local Users group Modify rights on the file. Failures are
        /// only logged, so the caller continues either way.
        /// </summary>
        public static void FileRigthSecurity(string path)
        {
            try
            {
                var fs = File.GetAccessControl(path);
                // Set the new access settings.
                fs.AddAccessRule(new FileSystemAccessRule("Users",
                    FileSystemRights.Modify, AccessControlType.Allow));

                // Set the access control
                File.SetAccessControl(path, fs);
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error,
                    $"Configuration->FileRigthSecurity - Configure file permission {e.Message}");
            }
        }

        /// <summary>
        /// Each key has its own try block, so one bad or missing key changes only its own property.
        /// </summary>
        private static void InitializeConnectionMethod()
        {
            try
            {
                ComPorts = Find("ComPort");
                Log(Logger.Level.Debug, string.Format("load {0}", ComPorts));
            }
            catch (Exception e)
            {
                ComPorts = string.Empty;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingComPortInAppSettings + " - " + e.Message);
            }

            try
            {
                // Enum.Parse is case-sensitive here, so a name with different casing throws and
                // the default is used.
                ConnectorType = (ConfigConnectorType)Enum.Parse(typeof(ConfigConnectorType), Find("ConnectorTypes"));
                Log(Logger.Level.Debug, string.Format("load {0}", ConnectorType));
            }
            catch (Exception e)
            {
                ConnectorType = ConfigConnectorType.RepeaterUSB;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingConnectorTypeInAppSettings + " - " + e.Message);
            }

            try
            {
                // int.Parse uses the current culture, matching the CurrentCulture formatting used
                // by SaveConfigFile.
                TimeoutResponse = int.Parse(Find("TimeoutResponse"));
            }
            catch (Exception)
            {
                TimeoutResponse = 500;
            }

            try
            {
                TimeoutReadFrame = int.Parse(Find("TimeoutReadFrame"));
            }
            catch (Exception)
            {
                TimeoutReadFrame = 2000;
            }

            IsBuffered = false;
        }

        private static void InitializeConnectionSettings()
        {
            #region connection Settings

            try
            {
                ConnectionType = (ConfigConnectionType)Enum.Parse(typeof(ConfigConnectionType), Find("ConnectionType"));
                Log(Logger.Level.Debug, string.Format("load {0}", ConnectionType));
            }
            catch (Exception e)
            {
                ConnectionType = ConfigConnectionType.PointToPoint;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingConnectionTypeInAppSettings + " - " + e.Message);
            }

            try
            {
                ScanningMode = (ConfigScanningMode)Enum.Parse(typeof(ConfigScanningMode), Find("ScanningMode"));
                Log(Logger.Level.Debug, string.Format("load {0}", ScanningMode));
            }
            catch (Exception e)
            {
                ScanningMode = ConfigScanningMode.PrimaryAddress;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingScanningModeInAppSettings + " - " + e.Message);
            }

            try
            {
                PrimaryAddress = int.Parse(Find("PrimaryAddress"));
            }
            catch (Exception)
            {
                PrimaryAddress = 1;
            }

            try
            {
                SecondaryAddress = int.Parse(Find("SecondaryAddress"));
            }
            catch (Exception)
            {
                SecondaryAddress = 1;
            }

            try
            {
                ScanAllPorts = bool.Parse(Find("ScanAllPorts"));
            }
            catch (Exception)
            {
                ScanAllPorts = true;
            }

            try
            {
                // Example: a FromPort value of -5 becomes 0, while 12 stays 12.
                ScanFromPort = Math.Max(0, int.Parse(Find("FromPort")));
            }
            catch (Exception)
            {
                ScanFromPort = 0;
            }

            try
            {
                // Example: a ToPort value of 300 becomes 250. There is no lower bound, so ToPort
                // may end up below FromPort.
                ScanToPort = Math.Min(250, int.Parse(Find("ToPort")));
            }
            catch (Exception)
            {
                ScanToPort = 250;
            }

            try
            {
                Rate = (ConfigBaudrate)Enum.Parse(typeof(ConfigBaudrate), Find("Rate"));
            }
            catch (Exception)
            {
                Rate = ConfigBaudrate.All;
            }

            #endregion connection Settings
        }

        private static void InitializeConnectionSecurity()
        {
            #region connection Security

            try
            {
                KeysDirectory = Find("KeysDirectory");
            }
            catch (Exception e)
            {
                KeysDirectory = string.Empty;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingKeysDirectoryInAppSettings + " - " + e.Message);
            }

            #endregion connection Security
        }

        private static void InitializeParameters()
        {
            #region Parameters

            try
            {
                var language = Find("Language");
                // An empty value gives the neutral en culture. An unknown culture name throws, and
                // the catch block then uses the specific culture for en.
                Language = new CultureInfo(string.IsNullOrEmpty(language) ? "en" : language);
            }
            catch (Exception)
            {
                Language = CultureInfo.CreateSpecificCulture("en");
            }

            try
            {
                // Find returns the value as stored, so an empty attribute gives an empty
                // StoragePath without reaching the catch block.
                StoragePath = Find("StoragePath");
            }
            catch (Exception e)
            {
                StoragePath = string.Empty;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingStoragePathInAppSettings + " - " + e.Message);
            }

            try
            {
                UseDaylightSavingTime = bool.Parse(Find("DaylightSavingTime"));
            }
            catch (Exception e)
            {
                UseDaylightSavingTime = false;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingDaylightSavingTimeInAppSettings + " - " + e.Message);
            }

            try
            {
                NineDigitsVolume = bool.Parse(Find("NineDigitsVolume"));
            }
            catch (Exception e)
            {
                NineDigitsVolume = false;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingNineDigitsVolumeInAppSettings + " - " + e.Message);
            }

            try
            {
                // Falls back to "Reading"; a non-empty argument to InitReadingLogPath can replace
                // it later.
                ReadingPrefixFile = Find("ReadingFileName");
            }
            catch (Exception e)
            {
                ReadingPrefixFile = "Reading";
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingReadingFileNameInAppSettings + " - " + e.Message);
            }

            try
            {
                ParametersPrefixFile = Find("ParametersFileName");
            }
            catch (Exception e)
            {
                ParametersPrefixFile = "Parameters";
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingParametersFileNameInAppSettings + " - " + e.Message);
            }

            try
            {
                PurgeNbDays = int.Parse(Find("PurgeNbDays"));
            }
            catch (Exception)
            {
                PurgeNbDays = 30;
            }

            #endregion Parameters
        }

        private static void InitializeDeep1()
        {
            #region deprecated

            try
            {
                // Falls back to 1 here, unlike the 3 set by Reset.
                LineDecorator = int.Parse(Find("LineDecorator"));
            }
            catch (Exception)
            {
                LineDecorator = 1;
            }

            #endregion

            // Minimize mode
            try
            {
                InitialView = (ConfigInitialView)Enum.Parse(typeof(ConfigInitialView), Find("InitialView"));
            }
            catch (Exception e)
            {
                InitialView = ConfigInitialView.Main;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingInitialViewInAppSettings + " - " + e.Message);
            }
        }

        private static void InitializeDeep2()
        {
            #region Cyble Keys Loading

            try
            {
                AutoLoadingKeysFile = bool.Parse(Find("CybleKeysLoading"));
            }
            catch (Exception e)
            {
                AutoLoadingKeysFile = false;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingCybleKeysLoadingInAppSettings + " - " + e.Message);
            }

            #endregion

            #region Multi Cyble Mode

            try
            {
                MultiCyble = bool.Parse(Find("MultiCyble"));
            }
            catch (Exception e)
            {
                MultiCyble = true;
                Logger.ErrorSend(ResxStrings.ConnectionErrorReadingMultiCyble + " - " + e.Message);
            }

            #endregion
        }

        private static void InitializeDeep3()
        {
            #region Connection Method

            try
            {
                Parity = (ConfigParity)Enum.Parse(typeof(ConfigParity), Find("Parity"));
            }
            catch (Exception)
            {
                Parity = ConfigParity.Default;
            }

            try
            {
                Bits = (ConfigBits)Enum.Parse(typeof(ConfigBits), Find("Bits"));
            }
            catch (Exception)
            {
                Bits = ConfigBits.Default;
            }

            #endregion
        }

        private static void InitializeDeep4()
        {
            #region Connection Method

            try
            {
                StopBit = (ConfigStopBit)Enum.Parse(typeof(ConfigStopBit), Find("StopBit"));
            }
            catch (Exception)
            {
                StopBit = ConfigStopBit.Default;
            }

            try
            {
                FlowControl = (ConfigFlowControl)Enum.Parse(typeof(ConfigFlowControl), Find("FlowControl"));
            }
            catch (Exception)
            {
                FlowControl = ConfigFlowControl.Default;
            }

            #endregion
        }

        /// <summary>
        /// Reads every property from the in-memory doc, not from the file on disk. Calling it again
        /// discards any unsaved property changes.
        /// </summary>
        public static void Initialize()
        {
            InitializeConnectionMethod();
            InitializeConnectionSettings();
            InitializeConnectionSecurity();
            InitializeParameters();
            InitializeDeep1();
            InitializeDeep2();
            InitializeDeep3();
            InitializeDeep4();

            UserName = "user";

            // Called last because the log names need the prefixes read by InitializeParameters.
            InitReadingLogPath();
            InitParameterLogPath();
        }

        /// <summary>
        /// A non-empty argument replaces ReadingPrefixFile, which SaveConfigFile then stores as
        /// ReadingFileName. The result has the form prefix_YYYY_MM_DD-hh_mm_ss.xml.
        /// </summary>
        public static void InitReadingLogPath(string path = null)
        {
            if (!string.IsNullOrEmpty(path))
                ReadingPrefixFile = path;

            ReadingLogFile = Logger.CreateDefaultXmlFilePath(ReadingPrefixFile);
        }

        /// <summary>
        /// Same as InitReadingLogPath, for ParametersPrefixFile and ParametersLogFile.
        /// </summary>
        public static void InitParameterLogPath(string path = null)
        {
            if (!string.IsNullOrEmpty(path))
                ParametersPrefixFile = path;

            ParametersLogFile = Logger.CreateDefaultXmlFilePath(ParametersPrefixFile);
        }

        /// <summary>
        /// Returns the value of the first "add" element anywhere in doc whose key matches label
        /// exactly, with case counting. It throws when no element matches, when doc is null, or
        /// when an attribute is missing. The Initialize methods rely on these exceptions to choose
        /// their defaults.
        /// </summary>
        static string Find(string label)
        {
            // Look for add node
            foreach (var node in doc.GetElementsByTagName("add"))
            {
                var add = node as XmlElement;
                if (add == null)
                    continue;

                if (label.Equals(add.Attributes["key"].Value))
                    return add.Attributes["value"].Value;
            }

            throw new Exception("Configuration.Find Exception");
        }

        /// <summary>
        /// Logs at Debug level and rethrows. SaveConfigFile therefore stops at the first failing
        /// key and does not save the file.
        /// </summary>
        static void Update(string label, string value, bool remove)
        {
            try
            {
                UpdateTry(label, value, remove);
            }
            catch (Exception e)
            {
                Log(Logger.Level.Debug, $"Update {label} exception {e.Message}");
                throw e;
            }
        }

        /// <summary>
        /// Changes or removes the first "add" element whose key matches. When nothing matches and
        /// remove is false, it appends a new element under the first appSettings, or does nothing
        /// if there is none. Removing a missing key does nothing.
        /// </summary>
        static void UpdateTry(string label, string value, bool remove)
        {
            var apps = doc.GetElementsByTagName("appSettings")[0]; // Local settings node
            var settings = doc.GetElementsByTagName("add"); // add nodes
            XmlElement add = null;

            // Look for the label in add nodes
            foreach (XmlNode node in settings)
            {
                add = node as XmlElement;
                // Returns at the first match, so later duplicates stay as they are and the live
                // node list is not walked after a removal.
                if (UpdateTryOne(apps, node, label, value, remove))
                    return;
            }

            if (remove)
                return;

            // Label not found, insert new one in appSettings
            if (apps == null) return;
            add = doc.CreateElement("add");
            add.SetAttribute("key", label);
            add.SetAttribute("value", value);
            apps.AppendChild(add);
        }

        /// <summary>
        /// Returns true when this node is the matching "add" element, after it has been changed or
        /// removed.
        /// </summary>
        static bool UpdateTryOne(XmlNode apps, XmlNode node, string label, string value, bool remove)
        {
            var add = node as XmlElement;
            if ((add != null) && label.Equals(add.Attributes["key"].Value))
            {
                UpdateTryOneTest(apps, node, value, remove);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removal needs the node to be a direct child of apps, since XmlNode.RemoveChild throws
        /// otherwise.
        /// </summary>
        static void UpdateTryOneTest(XmlNode apps, XmlNode node, string value, bool remove)
        {
            var add = node as XmlElement;
            if (remove)
            {
                // Remove the label from appSettings
                apps.RemoveChild(node);
            }
            else
            {
                if (add == null)
                    return;

                // Update the label from appSettings
                add.Attributes["value"].Value = value;
            }
        }

        /// <summary>
        /// Saves to the user copy located by the static constructor.
        /// </summary>
        public static void SaveConfigFile()
        {
            SaveConfigFile(pathFile);
        }

        /// <summary>
        /// Writes only KeysDirectory and has no catch block, so errors reach the caller, unlike
        /// SaveConfigFile.
        /// </summary>
        public static void SaveKeyDirectoryInConfigFile()
        {
            Update("KeysDirectory", KeysDirectory, false);
            doc.Save(pathFile);
        }

        /// <summary>
        /// Changes doc in memory and then saves it to path, so doc keeps the changes even when path
        /// is not the user copy. Errors are only logged.
        /// </summary>
        public static void SaveConfigFile(string path)
        {
            try
            {
                Update("ComPort", ComPorts, false);
                Update("ConnectorTypes", ConnectorType.ToString(), false);
                Update("TimeoutResponse", TimeoutResponse.ToString(CultureInfo.CurrentCulture), false);
                Update("TimeoutReadFrame", TimeoutReadFrame.ToString(CultureInfo.CurrentCulture), false);

                // Connection Settings
                Update("ConnectionType", ConnectionType.ToString(), false);
                Update("ScanningMode", ScanningMode.ToString(), false);
                Update("PrimaryAddress", PrimaryAddress.ToString(CultureInfo.CurrentCulture), false);
                Update("SecondaryAddress", SecondaryAddress.ToString(CultureInfo.CurrentCulture), false);
                Update("ScanAllPorts", ScanAllPorts.ToString(), false);
                Update("FromPort", ScanFromPort.ToString(CultureInfo.CurrentCulture), false);
                Update("ToPort", ScanToPort.ToString(CultureInfo.CurrentCulture), false);
                // Removes the key when Rate is Default, so reloading gives All.
                Update("Rate", Rate.ToString(), (Rate == ConfigBaudrate.Default));

                Update("KeysDirectory", KeysDirectory, false);

                // Parameters
                Update("Language", Language.Name, false);
                Update("DaylightSavingTime", UseDaylightSavingTime.ToString(), false);
                Update("NineDigitsVolume", NineDigitsVolume.ToString(), false);
                Update("StoragePath", StoragePath, false);
                Update("ReadingFileName", ReadingPrefixFile, false);
                Update("ParametersFileName", ParametersPrefixFile, false);
                Update("PurgeNbDays", PurgeNbDays.ToString(), false);
                Update("CybleKeysLoading", AutoLoadingKeysFile.ToString(), false);
                // Removes the key when InitialView is Main, which is what a missing key reads back
                // as.
                Update("InitialView", InitialView.ToString(), (InitialView == ConfigInitialView.Main));

                doc.Save(path);
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, "->SaveConfigFile Error " + e.Message);
            }
        }

        /// <summary>
        /// Does nothing until a Logger instance exists, so the static constructor can log before
        /// one has been set.
        /// </summary>
        private static void Log(Logger.Level level, string msg)
        {
            if (Logger.Instance == null) return;
            var finalmsg = "Configuration " + msg;
            Logger.Instance.Log(Logger.Module.Cybles, level, finalmsg);
        }
    }
}
