using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galrivan.RWCybleTool.Desktop.ViewModel.Connect;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// The settings file. Configuration loads it once, in its static constructor, from the
    /// shared folder under the name of the program's own .config: each start runs in an
    /// application domain of its own, whose .config is a file of the test's.
    /// </summary>
    public class ConfigurationTests : IDisposable
    {
        private readonly string exeConfig = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe.config");

        /// <summary>
        /// Runs Configuration inside a started program.
        /// </summary>
        public class ProgramStart : MarshalByRefObject
        {
            public string SettingsFile => Path.Combine(Configuration.StorageDirectory(), Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));


            public string Load()
            {
                Configuration.Initialize();
                return string.Join("|", Configuration.ComPorts, Configuration.ConnectorType, Configuration.TimeoutResponse,
                    Configuration.ConnectionType, Configuration.ScanToPort, Configuration.Rate, Configuration.Language.Name,
                    Configuration.PurgeNbDays, Configuration.InitialView, Configuration.StoragePath);
            }

            /// <summary>
            /// The Desktop's start (App.Initialize) but its WPF language setting.
            /// </summary>
            public string DesktopStart()
            {
                Configuration.StartupPath = AppDomain.CurrentDomain.BaseDirectory;
                Configuration.Initialize();
                Configuration.SetCulture();
                Configuration.IntelisContinuousWater = Desktop.Properties.Settings.Default.IntelisContinuousWater;
                Configuration.IntelisIgnoreReversedMeter = Desktop.Properties.Settings.Default.IntelisIgnoreReversedMeter;
                return string.Join("|", Configuration.ConnectorType, Configuration.TimeoutResponse, Configuration.ConnectionType, Configuration.Rate, Configuration.Parity,
                    Configuration.IntelisContinuousWater, Configuration.IntelisIgnoreReversedMeter, System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            }

            /// <summary>
            /// The connection settings of the Connect page saved as default (ConnectDataContext's
            /// Save, whose port test needs WPF), then changed and undone.
            /// </summary>
            public string SaveThenUndoConnectionSettings()
            {
                Configuration.Initialize();
                var settings = new SettingDataContext();
                settings.Initialize(null);
                settings.ConnectionTypes.Value = EnumDescriptor.Description(ConfigConnectionType.Scanning);
                settings.ScanToPort = 40;
                settings.Rates.Value = EnumDescriptor.Description(ConfigBaudrate.Rate9600);
                var changed = !settings.IsDefaultConfiguration();
                settings.SaveInConfiguration();
                Configuration.SaveConfigFile();

                settings.ConnectionTypes.Value = EnumDescriptor.Description(ConfigConnectionType.PrimaryAddress);
                settings.PrimaryAddress = 17;
                var undo = settings.CanUndo;
                settings.Cancel();
                return string.Join("|", changed, undo, settings.Connection, settings.PrimaryAddress, settings.IsDefaultConfiguration());
            }

            /// <summary>
            /// A key file read on the Connect page (SecurityDataContext): whether Read is offered,
            /// then the error and the keys once read.
            /// </summary>
            public string ReadKeyFile(string keyFile, string secretKey, string publicKey, string password)
            {
                new LoggerTool();
                Configuration.Initialize();
                var security = new SecurityDataContext { KeyFileSelected = keyFile, KeyUpkFileSelected = secretKey, KeyMappingIdFileSelected = publicKey };
                var offered = security.CanRead();
                security.Password = password;
                offered = !offered && security.CanRead();
                security.ReadFileCommand();
                return string.Join("|", offered, security.ErrorPending, security.ProductsCount, Configuration.KeysDirectory == Path.GetDirectoryName(keyFile));
            }

            public void ChangeAndSave(string storagePath)
            {
                Configuration.ComPorts = "COM7";
                Configuration.ConnectorType = ConfigConnectorType.Optical;
                Configuration.TimeoutResponse = 1500;
                Configuration.ConnectionType = ConfigConnectionType.Scanning;
                Configuration.ScanToPort = 120;
                Configuration.Rate = ConfigBaudrate.Rate9600;
                Configuration.PurgeNbDays = 12;
                Configuration.StoragePath = storagePath;
                Configuration.SaveConfigFile();
            }
        }

        private ProgramStart Start()
        {
            return Start(exeConfig);
        }

        /// <summary>
        /// A start of the program whose .config is the file given.
        /// </summary>
        internal static ProgramStart Start(string exeConfig)
        {
            var domain = AppDomain.CreateDomain("start", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = exeConfig
            });
            return (ProgramStart)domain.CreateInstanceAndUnwrap(typeof(ProgramStart).Assembly.FullName, typeof(ProgramStart).FullName);
        }

        /// <summary>
        /// A start of the Desktop with its own .config, copied into the folder as Desktop.exe.config:
        /// its settings file is Desktop.exe.config in the shared folder.
        /// </summary>
        internal static ProgramStart StartDesktop(string folder)
        {
            var desktopConfig = Path.Combine(folder, "Desktop.exe.config");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Galrivan.RWCybleTool.Desktop.exe.config"), desktopConfig, true);
            return Start(desktopConfig);
        }

        public void Dispose()
        {
            File.Delete(exeConfig);
        }

        [Fact]
        public void DesktopStartSeedsTheSettingsFileFromItsConfig()
        {
            // The program's own .config. (Mono's settings provider reads the applicationSettings of
            // the process's own program only: here the Settings give their defaults.)
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Galrivan.RWCybleTool.Desktop.exe.config"), exeConfig);
            var start = Start();
            try
            {
                Assert.Equal("Repeater|1000|PointToPoint|Rate2400|Even|False|False|en-US", start.DesktopStart());
                Assert.Equal("COM1", XDocument.Load(start.SettingsFile).Descendants("add").Single(add => (string)add.Attribute("key") == "ComPort").Attribute("value").Value);
            }
            finally
            {
                File.Delete(start.SettingsFile);
            }
        }

        [Fact]
        public void SettingsAreSeededSavedAndReloadedWithDefaultsForBadValues()
        {
            File.WriteAllText(exeConfig, "<configuration><appSettings><add key=\"ComPort\" value=\"COM1\" /></appSettings></configuration>");
            var first = Start();
            var settingsFile = first.SettingsFile; 
            try
            {
                // No settings file: it is made from the program's appSettings, the rest takes defaults.
                Assert.Equal("COM1|RepeaterUSB|500|PointToPoint|250|All|en-US|30|Main|", first.Load());
                Assert.True(File.Exists(settingsFile));

                first.ChangeAndSave("store");
                var saved = XDocument.Load(settingsFile);
                saved.Descendants("add").Single(add => (string)add.Attribute("key") == "ConnectorTypes").SetAttributeValue("value", "NoSuchConnector");
                saved.Save(settingsFile);

                Assert.Equal("COM7|RepeaterUSB|1500|Scanning|120|Rate9600|en-US|12|Main|store", Start().Load());
            }
            finally
            {
                File.Delete(settingsFile);
            }
        }
    }
}
