using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// Job 26: the settings file. Configuration loads it once, in its static constructor, from the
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
            var domain = AppDomain.CreateDomain("start", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = exeConfig
            });
            return (ProgramStart)domain.CreateInstanceAndUnwrap(typeof(ProgramStart).Assembly.FullName, typeof(ProgramStart).FullName);
        }

        public void Dispose()
        {
            File.Delete(exeConfig);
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
