/*
 * Drives the Desktop frame manager and its page view models and contexts against a simulated wired
 * bus of meters described in XML. The tests cover identification by primary and secondary address,
 * scans, data values, infos, alarms, FDR tables, configuration writes with a template, frames,
 * display settings and export. Open builds the bus and the manager for each test and records every
 * event they raise, and Dispose closes the bus. Page commands that the program runs behind WPF
 * wait cursors are invoked by reflection through Run. Configuration, CybleManager and the frame
 * manager are static, so each test sets what it needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Galrivan.RWCybleTool.Desktop.ViewModel;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components;
using Galrivan.RWCybleTool.Manager.Utils.Template;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble;
using Galrivan.RWCybleTool.MBusWiredManager.Products.Helpers;
using Galrivan.RWCybleTool.MBusWiredManager.Scanning;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.MBus.Data;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Xunit;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;
using UtilsFrameManager = Galrivan.RWCybleTool.Utils.Frames.FrameManager;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// The Desktop's frame manager, its view models and contexts, on meters of
    /// the stand-in.
    /// </summary>
    public class MetersTests : IDisposable
    {
        /// <summary>
        /// A Cyble M-Bus (version 14) at 1 with a battery alarm, an Intelis (32) at 2 whose
        /// identification shares 123456 with it and whose volume can't be written, another Intelis
        /// at 3. Their first frames have the same length: colliding answers differ only by their
        /// bytes.
        /// </summary>
        private static readonly string Meters = MeterBus.Meters(
            MeterBus.Meter(1, "12345678", "14", "04",
                "<Frame number=\"0\">04 13 E8 03 00 00 04 6D 1E 0E F1 25 04 93 3C 0A 00 00 00</Frame>" +
                "<Frame number=\"3\">44 13 10 27 00 00 42 6C EA 25</Frame>" +
                "<Block id=\"01\">E8 03 00 00</Block><Block id=\"03\">43 55 53 54 4F 4D 45 52 30 30 30 31</Block><Block id=\"09\">10 27</Block>" + Blocks +
                "<Fdr type=\"0\">64 00 C8 00 03 01 0F F1 25 02 01 EA 25 00 00</Fdr>" +
                "<Fdr type=\"1\">02 00 03 F1 25 04 00</Fdr>" +
                "<Fdr type=\"2\">F1 25 F4 01 EA 25 2C 01</Fdr>" +
                "<Fdr type=\"3\">F1 25 E8 03 00 00</Fdr>"),
            MeterBus.Meter(2, "12345699", "32", "00", "<Frame number=\"0\">04 13 D0 07 00 00 04 6D 1E 0E F1 25 04 93 3C 00 00 00 00</Frame>" +
                "<Block id=\"01\" access=\"ro\">D0 07 00 00</Block><Block id=\"03\">43 55 53 54 4F 4D 45 52 30 30 30 32</Block>" + Intelis +
                "<Memory address=\"1000\">1E 0E F1 25 3C 00 64 00 00 00 C8 00 00 00</Memory>"),
            MeterBus.Meter(3, "87654321", "32", "00", "<Frame number=\"0\">04 13 01 00 00 00 04 6D 1E 0E F1 25 04 93 3C 00 00 00 00</Frame>" +
                "<Block id=\"01\">01 00 00 00</Block><Block id=\"03\">43 55 53 54 4F 4D 45 52 30 30 30 33</Block>" + Intelis));

        /// <summary>
        /// The configuration blocks of an Intelis but the volume and the customer.
        /// </summary>
        private const string Intelis = "<Block id=\"09\">20 4E</Block><Block id=\"70\">00 00 00 00 00 00 00 00</Block><Block id=\"71\">00 00 80 3F</Block>" +
            "<Block id=\"72\">00 00 00 00</Block><Block id=\"7B\">00 00 00 00</Block>" + Blocks;

        /// <summary>
        /// The other blocks of a Cyble, zero.
        /// </summary>
        private const string Blocks = "<Block id=\"02\">00 00</Block><Block id=\"04\">00 00 00 00</Block><Block id=\"05\">01</Block>" +
            "<Block id=\"07\">00 00</Block><Block id=\"08\">00 00</Block><Block id=\"0A\">00 00 00 00 00 00 00 00 00 00 00 00</Block>" +
            "<Block id=\"0C\">00 00 00 00 00 00 00 00</Block><Block id=\"0D\">00 00 00</Block><Block id=\"0E\">00 00 00</Block>" +
            "<Block id=\"10\">00</Block><Block id=\"11\">00</Block><Block id=\"12\">00</Block><Block id=\"13\">00</Block>" +
            "<Block id=\"14\">00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00</Block><Block id=\"15\">00</Block>" +
            "<Block id=\"16\">00 00</Block><Block id=\"17\">07</Block><Block id=\"18\">00</Block><Block id=\"19\">00</Block>";

        /// <summary>
        /// Every event the manager raises after Open, in order; the configuration test takes the
        /// single EventParametersControl from it.
        /// </summary>
        private readonly List<EventArgs> events = new List<EventArgs>();
        /// <summary>
        /// Set by Open; it stays null if a test fails before opening, hence the null check in
        /// Dispose.
        /// </summary>
        private MeterBus bus;
        private FrameManager manager;

        public void Dispose()
        {
            bus?.Dispose();
        }

        /// <summary>
        /// Each test calls this first: MeterBus sets Configuration's port, rate and timeout and
        /// clears CybleManager, and Desktop then installs a new frame manager instance on that bus.
        /// </summary>
        private FrameManager Open(string meters)
        {
            bus = new MeterBus(meters);
            manager = bus.Desktop();
            manager.AddListener(new FrameManager.EventReceived(events.Add));
            return manager;
        }

        /// <summary>
        /// Polls every 50 ms up to tries times (200 by default, about 10 s) and returns without
        /// error on timeout, so the assertions that follow are what fail.
        /// </summary>
        private static void WaitFor(Func<bool> done, int tries = 200)
        {
            for (int wait = 0; wait < tries && !done(); wait++)
            {
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void PointToPointFindsTheOnlyMeter()
        {
            // A single meter at primary address 5 with no content, found point to point without
            // giving an address.
            Open(MeterBus.Meters(MeterBus.Meter(5, "12345678", "14", "00", "")));
            manager.Identify();
            Assert.Equal("12345678", manager.CurrentMiu);
            // The identified meter is registered in CybleManager under its identification number,
            // with a product type derived for it.
            Assert.Equal(ProductType.MBusCybleV2, CybleManager.GetCyble("12345678").ProductType);
        }

        [Fact]
        public void MetersAreFoundByPrimaryAndSecondaryAddress()
        {
            Open(Meters);
            manager.Identify(2);
            Assert.Equal("12345699", manager.CurrentMiu);
            // IdentifySecondary takes the address from Configuration, so it must be set before the
            // call.
            Configuration.SecondaryAddress = 87654321;
            manager.IdentifySecondary();
            Assert.Equal("87654321", manager.CurrentMiu);
            // Point to point with three meters on the bus: their answers collide. A new connect
            // leaves the meter before: where nobody answers, no meter is current.
            manager.Identify();
            Assert.Equal("87654321", manager.CurrentMiu);
            // There is no meter at address 9, so CurrentMiu becomes null; the test expects exactly
            // two no-answer messages over all the identify calls.
            manager.Disconnect();
            manager.Identify(9);
            Assert.Null(manager.CurrentMiu);
            Assert.Equal(2, bus.Messages.Count(msg => msg.StartsWith(Utils.Resources.ResxStrings.SeqNoAnswer)));
            // As DisplayProductView does then: with no meter, no "version not managed" message.
            Assert.False(CybleMappingHelper.CanManageVersion(CybleManager.GetCyble(manager.CurrentMiu), true));
            Assert.DoesNotContain(bus.Messages, msg => msg.StartsWith(MBusWiredManager.Resources.ResxStrings.VersionNotManaged));

            // A meter found by its secondary address is read selected at 253.
            manager.Exchange("87654321");
            // The value read is meter 3's (1.0), not meter 1's 1000 or meter 2's 2000, so the
            // exchange reached the meter selected by its secondary address.
            Assert.Equal(1.0, CybleManager.GetCyble("87654321").GetDataValue((int)MBusDataId.VolumeIndex));
        }

        [Fact]
        public void ScansFindExactlyTheMetersPresentThenOneIsPicked()
        {
            Open(Meters);
            // running collects the message of each EventWaiting with Enabled set, one for each
            // meter found; ended counts the disabled ones, one for each scan that ends.
            var running = new List<string>();
            int ended = 0;
            manager.AddListener(new FrameManager.EventReceived(evt =>
            {
                if (evt is EventWaiting wait && wait.Enabled)
                {
                    running.Add(wait.Message);
                }
                else if (evt is EventWaiting)
                {
                    ended++;
                }
            }));
            // The scan runs away from the window's thread: nobody at 0 answers before it returns.
            manager.Scanning(true, 0, 4);
            Assert.Empty(running);
            WaitFor(() => ended > 0);
            // The range 0 to 4 covers addresses 1, 2 and 3: all three meters are found in address
            // order, with one waiting message each and a single end event.
            Assert.Equal(new[] { 1, 2, 3 }, ScanningHelper.Answers.Select(answer => answer.PrimaryAddress));
            Assert.Equal(new[] { "12345678 ITW (1)", "12345699 ITW (2)", "87654321 ITW (3)" }, running);
            Assert.Equal(1, ended);

            // The whole bus, stopped by the overlay's Cancel once a meter is found: the meters found stay.
            manager.Scanning(true, 0, 250);
            // Waits until the second scan has found a meter, that is, until there are more than
            // the three messages of the first scan.
            WaitFor(() => running.Count > 3);
            var stopping = System.Diagnostics.Stopwatch.StartNew();
            // Disconnect acts as the overlay's Cancel: the scan must have ended when the call
            // returns (ended is 2) and within 10 s.
            manager.Disconnect();
            Assert.Equal(2, ended);
            Assert.True(stopping.ElapsedMilliseconds < 10000);
            Assert.Contains(1, ScanningHelper.Answers.Select(answer => answer.PrimaryAddress));

            // Secondary mode is given the longer wait of 1200 tries (about 60 s); the order in
            // which meters are found is not fixed, so the ids are sorted before comparing.
            Configuration.ScanningMode = ConfigScanningMode.SecondaryAddress;
            manager.Scanning(false, 0, 0);
            WaitFor(() => ended > 2, 1200);
            Assert.Equal(new[] { "12345678", "12345699", "87654321" }, ScanningHelper.Answers.Select(answer => answer.MiuId).OrderBy(id => id));
            // The scan also derives the product type, IntelisMBus for the meter of version 32.
            Assert.Equal(ProductType.IntelisMBus, ScanningHelper.Answers.Single(answer => answer.MiuId == "12345699").ProductType);

            // The meter picked in the list is read as the scan reached it (MainProductsView).
            var picked = ScanningHelper.Answers.Single(answer => answer.MiuId == "12345699");
            Configuration.SecondaryAddress = int.Parse(picked.SecondaryAddress);
            // This switches ConnectionType to SecondaryAddress, so the next IdentifySecondary uses
            // the address just set from the picked answer.
            ScanningHelper.ConfigFromScanningToReading();
            Assert.Equal(ConfigConnectionType.SecondaryAddress, Configuration.ConnectionType);
            manager.IdentifySecondary();
            Assert.Equal("12345699", manager.CurrentMiu);
        }

        [Fact]
        public void DataValuesOfTwoMetersThenAFrame()
        {
            Open(Meters);
            // Both meters are identified so that both are in CybleManager before the data context
            // reads them.
            manager.Identify(1);
            manager.Identify(3);
            var data = new ProductDataFromListContext();
            var read = new List<string>();
            foreach (var id in new[] { "12345678", "87654321" })
            {
                var miu = CybleManager.GetCyble(id);
                // As ProductDataView.UpdateData calls them.
                data.UpdateDataList(miu, (int)LoggerState.ColumnIndexes.Value);
                data.UpdateExternal(miu);
                // Date and time entries are left out, so only the volume lines are compared.
                read.AddRange(data.DataList.Where(value => value.ReadData != "Date and time").Select(value => value.ReadData + "=" + value.ValueData));
            }
            // Meter 1 gives backflow 10 and index 1000, and meter 3 gives backflow 0 and index 1,
            // each meter's lines in the list's order.
            Assert.Equal(new[] { "Backflow volume=10", "Volume index=1000", "Backflow volume=0", "Volume index=1" }, read);
            Assert.True(data.CanSelectFrame);

            // The frame chosen in the list of ProductDataFromFrameContext (which shows a WinForms wait
            // cursor, so needs a display) is read so.
            manager.SelectedFrame("12345678", 3);
            // After SelectedFrame, the data frame held for meter 1 is expected to be frame 3,
            // typed "Data 3".
            var frame = (DataFrame)manager.CybleFrame("12345678", UtilsFrameManager.Frame.Data);
            Assert.Equal("Data 3", frame.Type);
            Assert.Equal(new object[] { 10000.0, new DateTime(2023, 5, 10) }, frame.GetData().Select(value => value.Value));
        }

        [Fact]
        public void InfosOfTheMeter()
        {
            Open(Meters);
            manager.Identify(1);
            // A page made before this one.
            new ProductInfosContext();
            var infos = new ProductInfosContext();
            infos.UpdateInfoList(CybleManager.GetCyble("12345678"));
            // The info update runs the service; the list is read, and the next exchange made, only
            // after the service has stopped.
            WaitFor(() => !manager.IsServiceStarted());
            var shown = infos.InfoValueList.Select(info => info.ReadData + "=" + info.ValueData).ToList();
            Assert.Contains("Manufacturer=ITW", shown);
            Assert.Contains("Identification number=12345678", shown);
            Assert.Contains("Primary address=1", shown);
            Assert.Contains("Secondary address=9879-20-07-12345678", shown);

            // The page stops the service once shown: the meter is still read after it.
            manager.Exchange("12345678");
            Assert.Equal(1000.0, CybleManager.GetCyble("12345678").GetDataValue((int)MBusDataId.VolumeIndex));
            manager.ReadConfig("12345678");
            var config = (ConfigReadFrame)manager.CybleFrame("12345678", UtilsFrameManager.Frame.ReadConfig);
            // Only parameter id 0x03 is requested, so exactly one value comes back: the customer
            // text configured for meter 1.
            Assert.Equal("CUSTOMER0001", config.GetDataParameters(new List<byte> { 0x03 }).Single().Value);
        }

        [Fact]
        public void AlarmsThenReset()
        {
            Open(Meters);
            manager.Identify(1);
            var alarms = new ProductAlarmsContext();
            var miu = CybleManager.GetCyble("12345678");
            // Exchange comes first so that the meter's status is read; the test expects exactly
            // one alarm, battery, for meter 1.
            manager.Exchange(miu.Id);
            alarms.UpdateAlarmList(miu);
            alarms.UpdateExternal(miu.Id);
            Assert.Equal("/Galrivan.RWCybleTool.Desktop;component/Images/Alarms/AlarmBattery.png", alarms.AlarmList.Single().Image);

            // A fresh Exchange and the same two updates after ResetAlarms must give an empty list,
            // so the reset reaches the meter and not just the page.
            manager.ResetAlarms(miu.Id);
            manager.Exchange(miu.Id);
            alarms.UpdateAlarmList(miu);
            alarms.UpdateExternal(miu.Id);
            Assert.Empty(alarms.AlarmList);
        }

        [Fact]
        public void FdrTablesAreDecoded()
        {
            // ProductFdrContext makes its flag histories with WPF brushes: its requests are made so.
            Open(Meters);
            manager.Identify(1);
            manager.FdrRequest("12345678", FdrType.Leakage);
            // CybleFdr gives the table of the latest request, so each table is checked before the
            // next FdrRequest.
            var leakage = (Fdr)manager.CybleFdr("12345678");
            Assert.Equal(new object[] { 100, 200 }, new[] { leakage.LeakageThreshold1, leakage.LeakageThreshold2 });
            Assert.Equal(new[] { true, true, false, false, false, false, false, false }, leakage.Level1Flags);
            Assert.Equal(4, leakage.ValidationLeakageFlags.Count(flag => flag));
            var days = leakage.Elements.Cast<FdrElement>().ToList();
            // Leakage days are expected newest first: 17 May before 10 May.
            Assert.Equal(new[] { new DateTime(2023, 5, 17), new DateTime(2023, 5, 10) }, days.Select(day => day.Date));
            Assert.Equal(new object[] { (byte)2, (byte)1 }, new[] { days[0].Leakage1, days[0].Leakage2 });

            manager.FdrRequest("12345678", FdrType.Backflow);
            var backflow = (Fdr)manager.CybleFdr("12345678");
            Assert.Equal(new[] { false, true }, backflow.TemporaryFlags.Take(2));
            Assert.Equal((byte)4, ((FdrElement)backflow.Elements[0]).BackflowTmp);

            manager.FdrRequest("12345678", FdrType.Peaks);
            // Peaks come in the same newest-first order, 500 then 300.
            Assert.Equal(new object[] { 500, 300 }, manager.CybleFdr("12345678").Elements.Cast<FdrElement>().Select(peak => peak.Peak));
            manager.FdrRequest("12345678", FdrType.Volume);
            Assert.Equal(1000, ((FdrElement)manager.CybleFdr("12345678").Elements.Single()).Volume);
        }

        /// <summary>
        /// A command of a page, which the program runs behind a wait cursor (WPF).
        /// </summary>
        internal static void Run(object target, string command, params object[] arguments)
        {
            // Picks the non-public instance method by name and argument count; Single throws when
            // none or several match, so a changed signature fails at once.
            target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .Single(method => method.Name == command && method.GetParameters().Length == arguments.Length).Invoke(target, arguments);
        }

        private ConfigurationControls Read(ParametersViewModel parameters, int address, string miu)
        {
            // The meter is identified and selected before ReadRequest, whose result is read from
            // the page's ViewModel as ConfigurationControls.
            manager.Identify(address);
            parameters.SelectedMiu(miu);
            Run(parameters, "ReadRequest");
            return (ConfigurationControls)parameters.ViewModel;
        }

        private static DefaultControlViewModel Control(ConfigurationControls controls, ParamReference reference)
        {
            // Each reference is expected to have exactly one control; otherwise Single throws.
            return controls.Controls.Cast<DefaultControlViewModel>().Single(control => control.Reference == reference);
        }

        [Fact]
        public void ConfigurationIsReadChangedWrittenCheckedAndSavedAsATemplate()
        {
            Open(Meters);
            // The page is set Enabled and to the expert view; the test then expects WriteCmd to be
            // executable after the read.
            var parameters = new ParametersViewModel { Enabled = true, IsExpertView = true };
            var controls = Read(parameters, 2, "12345699");
            Assert.Equal("CUSTOMER0002", Control(controls, ParamReference.CustomerId).OldValueString);
            Assert.True(parameters.WriteCmd.CanExecute(null));
            Control(controls, ParamReference.CustomerId).Value.Value = "NEWCUSTOMER1";
            Control(controls, ParamReference.Volume).Value.Value = "5";
            // After the write the page reads back, so OldValueString shows what the meter now
            // holds.
            Run(parameters, "WriteRequest");

            // The configuration read back after the write: the volume can't be written.
            Assert.Equal("NEWCUSTOMER1", Control(controls, ParamReference.CustomerId).OldValueString);
            // Meter 2's volume block is read-only (access "ro"), so the check after writing
            // reports one mismatch: 5 expected and 2000 found.
            var check = events.OfType<EventParametersControl>().Single();
            Assert.Equal("12345699", check.Miu);
            Assert.Equal(new[] { "5", "2000" }, new[] { check.ErrorList.Single().Expected, check.ErrorList.Single().Actual });

            // The change saved as a template (past its file dialog), loaded and applied to meter 3.
            var template = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // The Intelis configuration view model is private; its parameter view and its
            // ApplyControls method, as the update callback, are what SaveFile receives here.
            var intelis = typeof(ParametersViewModel).GetField("intelisConfigurationViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(parameters);
            // The customer is changed to TEMPLATE0001 just before saving, so that value goes into
            // the template.
            Control(controls, ParamReference.CustomerId).Value.Value = "TEMPLATE0001";
            Run(parameters.TemplateManager, "SaveFile", template, ((ConfigurationViewModel)intelis).ParameterListManager.ParametersView, ProductType.SoantCyble,
                Delegate.CreateDelegate(typeof(TemplateManager.CmdUpdateParameters), intelis, typeof(ConfigurationViewModel).GetMethod("ApplyControls", BindingFlags.NonPublic | BindingFlags.Instance)));
            Run(parameters.TemplateManager, "LoadFile", template, null);
            // The file is deleted right after loading, so Apply works from what LoadFile kept.
            File.Delete(template);
            controls = Read(parameters, 3, "87654321");
            Run(parameters, "Apply");
            Run(parameters, "WriteRequest");
            // Meter 3 is expected to take the template's customer while its volume stays 1.
            Assert.Equal("TEMPLATE0001", Control(controls, ParamReference.CustomerId).OldValueString);
            Assert.Equal("1", Control(controls, ParamReference.Volume).OldValueString);
        }

        [Fact]
        public void FramesDisplayAndIndexLog()
        {
            Open(Meters);
            manager.Identify(2);
            var frames = new ProductFramesViewModel { Enabled = true };
            // The frames arrive after Execute returns, hence the wait for the Data 0 line.
            frames.ReadCmd.Execute(null);
            WaitFor(() => frames.FramesList.Any(frame => frame.Info.Contains("Data 0")));
            // Frame entries start with the meter id and manufacturer; meter 2's volume index is
            // 2000.
            Assert.Contains("VolumeIndex : 2000", frames.FramesList.First(frame => frame.Info.StartsWith("12345699-ITW Data 0")).Lines);

            // Volume unit and the alarms shown on the display, written then read again.
            var display = new ProductDisplayContext();
            display.Initialize();
            display.InitializeAlarmDisplay();
            display.ReadCmd.Execute(null);
            // Meter 2 starts in cubic metres; after writing CuFt with alarm 1 shown, a fresh read
            // must return both changes.
            Assert.Equal(EnumVolumeUnit.Meter3, display.VolumeUnit.Value);
            display.VolumeUnit.Value = EnumVolumeUnit.CuFt;
            display.Alarms[1].IsShown.Value = true;
            display.WriteCmd.Execute(null);
            display.InitializeAlarmDisplay();
            display.ReadCmd.Execute(null);
            Assert.Equal(EnumVolumeUnit.CuFt, display.VolumeUnit.Value);
            Assert.Equal(new[] { false, true }, display.Alarms.Select(alarm => alarm.IsShown.Value).Take(2));

            var advanced = new ProductAdvancedContext();
            advanced.UpdateInfoList(CybleManager.GetCyble("12345699"));
            // The test expects Test mode (hours) as the last info line, with value 0.
            Assert.Equal("Test mode (hours)=0", advanced.InfoList.Select(info => info.ReadData + "=" + info.ValueData).Last());
            var csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // The export asks for its path through this event, which is answered here with a
            // temporary file.
            advanced.ExportContext.ExportPathDialogToDisplay += (sender, args) => advanced.ExportContext.ExportPath = csv;
            advanced.ExportContext.Size.Value = 18;
            advanced.ExportContext.Export();
            // The test expects two rows one hour apart, with values 100 and 200 and an empty last
            // field.
            Assert.Equal(new[] { "2023-05-17 12:30:00,100,", "2023-05-17 13:30:00,200," }, File.ReadAllLines(csv));
            File.Delete(csv);
        }
    }
}
