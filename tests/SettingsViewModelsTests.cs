/*
 * Checks the Desktop's connection settings and application settings, and the zipped save of the
 * reading log. The connection test works on Desktop.exe.config in the shared folder, which is
 * removed for the test and put back after it. Application settings go through
 * ParametersDataContext's command methods, and the test reads the results back from the static
 * Configuration. The log test writes one module's XML, zips it, and reads the single part back.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using Galrivan.RWCybleTool.Desktop.ViewModel.Parameters;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// The connection settings and the application settings of the Desktop,
    /// in the settings file of this program (the test host) in the shared folder.
    /// </summary>
    public class SettingsViewModelsTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance; Dispose removes it with its contents.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public SettingsViewModelsTests()
        {
            new LoggerTool();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ConnectionSettingsAreSavedReloadedAndUndone()
        {
            using (new SharedFolderFile("Desktop.exe.config"))
            {
                // The first start saves and then undoes; a second start at 284 loads the file and
                // must see the saved values in fields four to six.
                Assert.Equal("True|True|Scanning|0|True", ConfigurationTests.StartDesktop(folder).SaveThenUndoConnectionSettings());
                Assert.Equal(new[] { "Scanning", "40", "Rate9600" }, ConfigurationTests.StartDesktop(folder).Load().Split('|').Skip(3).Take(3));
            }
        }

        [Fact]
        public void ApplicationSettingsAreSavedOrCancelledPurgeDaysIncluded()
        {
            var parameters = new ParametersDataContext { PurgeNbDays = 45, ReadingPrefixLogs = "Reads", StoragePath = folder };
            // Cancel and Save run these behind a wait cursor (WPF).
            MetersTests.Run(parameters, "SaveInConfiguration");
            Assert.Equal(45, Configuration.PurgeNbDays);
            Assert.Equal(folder, Configuration.StoragePath);
            // Worked through: the separator plus the five letters of "Reads" make 6 characters, so
            // cutting at folder.Length + 6 checks that the log file's name starts with the prefix.
            Assert.Equal(Path.Combine(folder, "Reads"), Path.Combine(folder, Path.GetFileName(Configuration.ReadingLogFile)).Substring(0, folder.Length + 6));

            parameters.PurgeNbDays = 90;
            parameters.StoragePath = "elsewhere";
            // Cancel restores the view model from Configuration, so 90 and "elsewhere" go back to
            // 45 and the folder, and Configuration itself stays at 45.
            MetersTests.Run(parameters, "CancelParamCommand");
            Assert.Equal(45, parameters.PurgeNbDays);
            Assert.Equal(folder, parameters.StoragePath);
            Assert.Equal(45, Configuration.PurgeNbDays);
        }

        [Fact]
        public void ReadingLogIsSavedZipped()
        {
            CybleManager.Add(new Cyble("12345678", 0x2697, 0x32, 0x07));
            var file = Path.Combine(folder, "reading.xml");
            Logger.ToXmlFramesCyble(true, file);
            // The save of SaveLogsWindow's file with its zip choice (ParametersDataContext.SaveLogsCommand).
            ParametersDataContext.CopyFilesZip(file + ".zip", new[] { file });
            // The source is deleted, so the assertions can only read what went into the zip.
            File.Delete(file);

            using (var zip = Package.Open(file + ".zip", FileMode.Open, FileAccess.Read))
            using (var stream = zip.GetParts().Single().GetStream())
            {
                var module = XDocument.Load(stream).Root.Element("Cyble");
                Assert.Equal("12345678", (string)module.Attribute("Id"));
                Assert.Equal("ITW", (string)module.Attribute("Manufacturer"));
            }
            // Removes the module added at the start from the static list so it does not carry into
            // other tests.
            CybleManager.CybleListClear();
        }
    }
}
