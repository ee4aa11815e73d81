using System;
using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Managers.ParameterMgt;
using Galrivan.RWCybleTool.Managers.ProductLoading;
using Galrivan.RWCybleTool.MBusWiredManager;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble.Parameters;
using Galrivan.RWCybleTool.MBusWiredManager.Scanning;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.MBus.Data;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Xunit;
using UtilsFrameManager = Galrivan.RWCybleTool.Utils.Frames.FrameManager;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// Jobs 8, 9 and 11-15 through the wired manager, on meters of the stand-in, with the calls the
    /// program's frame manager makes.
    /// </summary>
    public class WiredManagerTests : IDisposable, IEventSender
    {
        /// <summary>
        /// A Cyble M-Bus (version 14) at 1 with a battery alarm, an Intelis (32) at 2 whose
        /// identification shares 123456 with it, another Cyble at 3. Their first frames have the
        /// same length: colliding answers differ only by their bytes.
        /// </summary>
        private static readonly string Meters = MeterBus.Meters(
            MeterBus.Meter(1, "12345678", "14", "04",
                "<Frame number=\"0\">04 13 E8 03 00 00 04 6D 1E 0E F1 25 04 93 3C 0A 00 00 00</Frame>" +
                "<Frame number=\"3\">44 13 10 27 00 00 42 6C EA 25</Frame>" +
                "<Block id=\"01\" access=\"ro\">E8 03 00 00</Block>" +
                "<Block id=\"03\">43 55 53 54 4F 4D 45 52 30 30 30 31</Block>" +
                "<Block id=\"09\">10 27</Block>" + Blocks +
                "<Fdr type=\"0\">64 00 C8 00 03 01 0F F1 25 02 01 EA 25 00 00</Fdr>" +
                "<Fdr type=\"1\">02 00 03 F1 25 04 00</Fdr>" +
                "<Fdr type=\"2\">F1 25 F4 01 EA 25 2C 01</Fdr>" +
                "<Fdr type=\"3\">F1 25 E8 03 00 00</Fdr>"),
            MeterBus.Meter(2, "12345699", "32", "00", "<Frame number=\"0\">04 13 D0 07 00 00 04 6D 1E 0E F1 25 04 93 3C 00 00 00 00</Frame>"),
            MeterBus.Meter(3, "87654321", "14", "00", "<Frame number=\"0\">04 13 01 00 00 00 04 6D 1E 0E F1 25 04 93 3C 00 00 00 00</Frame>"));

        /// <summary>
        /// The other blocks of a Cyble, zero.
        /// </summary>
        private const string Blocks = "<Block id=\"02\">00 00</Block><Block id=\"04\">00 00 00 00</Block><Block id=\"05\">01</Block>" +
            "<Block id=\"07\">00 00</Block><Block id=\"08\">00 00</Block><Block id=\"0A\">00 00 00 00 00 00 00 00 00 00 00 00</Block>" +
            "<Block id=\"0C\">00 00 00 00 00 00 00 00</Block><Block id=\"0D\">00 00 00</Block><Block id=\"0E\">00 00 00</Block>" +
            "<Block id=\"10\">00</Block><Block id=\"11\">00</Block><Block id=\"12\">00</Block><Block id=\"13\">00</Block>" +
            "<Block id=\"14\">00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00</Block><Block id=\"15\">00</Block>" +
            "<Block id=\"16\">00 00</Block><Block id=\"17\">07</Block><Block id=\"18\">00</Block><Block id=\"19\">00</Block>";

        private readonly List<EventArgs> events = new List<EventArgs>();
        private MeterBus bus;
        private WiredFrameManager manager;

        public void Dispose()
        {
            bus?.Dispose();
        }

        void IEventSender.Send(EventArgs msg)
        {
            events.Add(msg);
        }

        private WiredFrameManager Open(string meters)
        {
            bus = new MeterBus(meters);
            ManagerFactory.Init(new ManagerFactoryImpl(false));
            manager = new WiredFrameManager("SN000001", new byte[] { 0, 1, 0, 2, 0, 3, 0, 4 });
            return manager;
        }

        [Fact]
        public void PointToPointFindsTheOnlyMeter()
        {
            Open(MeterBus.Meters(MeterBus.Meter(5, "12345678", "14", "00", "")));
            Assert.Equal("12345678", manager.Identify());
            Assert.Equal(ProductType.MBusCybleV2, CybleManager.GetCyble("12345678").ProductType);
        }

        [Fact]
        public void MetersAreFoundByPrimaryAndSecondaryAddress()
        {
            Open(Meters);
            Assert.Equal("12345699", manager.Identify(2));
            Configuration.SecondaryAddress = 87654321;
            Assert.Equal("87654321", manager.IdentifySecondary());
            // Point to point with three meters on the bus: their answers collide.
            Assert.Null(manager.Identify());
            Assert.Null(manager.Identify(9));
            Assert.Equal(2, bus.Messages.Count(msg => msg.StartsWith(Utils.Resources.ResxStrings.SeqNoAnswer)));

            // A meter found by its secondary address is read selected at 253.
            manager.Operation("87654321", UtilsFrameManager.Cmd.Exchange);
            Assert.Equal(1.0, CybleManager.GetCyble("87654321").GetDataValue((int)MBusDataId.VolumeIndex));
        }

        [Fact]
        public void ScansFindExactlyTheMetersPresent()
        {
            Open(Meters);
            var running = new List<string>();
            bool ended = false;
            manager.Scanning(true, 0, 4, () => ended = true, running.Add);
            Assert.True(ended);
            Assert.Equal(new[] { 1, 2, 3 }, ScanningHelper.Answers.Select(answer => answer.PrimaryAddress));
            Assert.Equal(3, running.Count);

            manager.Scanning(false, 0, 0, () => { }, running.Add);
            Assert.Equal(new[] { "12345678", "12345699", "87654321" }, ScanningHelper.Answers.Select(answer => answer.MiuId).OrderBy(id => id));
            Assert.Equal(ProductType.IntelisMBus, ScanningHelper.Answers.Single(answer => answer.MiuId == "12345699").ProductType);
        }

        [Fact]
        public void DataOfAFrameAndIdentity()
        {
            Open(Meters);
            manager.Identify(1);
            // The meter is known once identified; its values come with the next reading.
            manager.Operation("12345678", UtilsFrameManager.Cmd.Exchange);
            var miu = CybleManager.GetCyble("12345678");
            Assert.Equal(1000.0, miu.GetDataValue((int)MBusDataId.VolumeIndex));
            Assert.Equal(10.0, miu.GetDataValue((int)MBusDataId.Backflow));
            Assert.Equal(new DateTime(2023, 5, 17, 14, 30, 0), miu.GetDataValue((int)MBusDataId.TimeStamp));

            manager.SelectedFrameRequest("12345678", 3);
            manager.Operation("12345678", UtilsFrameManager.Cmd.SelectedFrame);
            var frame = (DataFrame)manager.CybleFrame("12345678", UtilsFrameManager.Frame.Data);
            Assert.Equal("Data 3", frame.Type);
            Assert.Equal(new object[] { 10000.0, new DateTime(2023, 5, 10) }, frame.GetData().Select(data => data.Value));

            manager.Operation("12345678", UtilsFrameManager.Cmd.Info);
            Assert.Equal("ITW", miu.GetDataValue((int)MBusDataId.Manufacturer));
            Assert.Equal("12345678", miu.GetDataValue((int)MBusDataId.SerialNumber));
            Assert.Equal((byte)0x14, miu.GetDataValue((int)MBusDataId.ProductGeneration));
            Assert.Equal((byte)1, miu.GetDataValue((int)MBusDataId.PrimaryAddress));
            Assert.Equal(false, miu.GetDataValue((int)MBusDataId.Encrypted));
        }

        [Fact]
        public void PendingAlarmsThenReset()
        {
            Open(Meters);
            manager.Identify(1);
            manager.Operation("12345678", UtilsFrameManager.Cmd.Exchange);
            Assert.Equal(new[] { EAlarmType.AlarmBattery }, CybleManager.Cyblealarms("12345678").ToArray());
            manager.ResetAlarms("12345678");
            manager.Operation("12345678", UtilsFrameManager.Cmd.Exchange);
            Assert.Empty(CybleManager.Cyblealarms("12345678"));
        }

        [Fact]
        public void FdrTablesAreDecoded()
        {
            Open(Meters);
            manager.Identify(1);
            manager.FdrRequest("12345678", FdrType.Leakage);
            var leakage = (Fdr)manager.CybleFdr("12345678");
            Assert.Equal(new object[] { 100, 200 }, new[] { leakage.LeakageThreshold1, leakage.LeakageThreshold2 });
            Assert.Equal(new[] { true, true, false, false, false, false, false, false }, leakage.Level1Flags);
            Assert.Equal(4, leakage.ValidationLeakageFlags.Count(flag => flag));
            var days = leakage.Elements.Cast<FdrElement>().ToList();
            Assert.Equal(new[] { new DateTime(2023, 5, 17), new DateTime(2023, 5, 10) }, days.Select(day => day.Date));
            Assert.Equal(new object[] { (byte)2, (byte)1 }, new[] { days[0].Leakage1, days[0].Leakage2 });

            manager.FdrRequest("12345678", FdrType.Backflow);
            var backflow = (Fdr)manager.CybleFdr("12345678");
            Assert.Equal(new[] { false, true }, backflow.TemporaryFlags.Take(2));
            Assert.Equal((byte)4, ((FdrElement)backflow.Elements[0]).BackflowTmp);

            manager.FdrRequest("12345678", FdrType.Peaks);
            Assert.Equal(new object[] { 500, 300 }, manager.CybleFdr("12345678").Elements.Cast<FdrElement>().Select(peak => peak.Peak));
            manager.FdrRequest("12345678", FdrType.Volume);
            Assert.Equal(1000, ((FdrElement)manager.CybleFdr("12345678").Elements.Single()).Volume);
        }

        [Fact]
        public void ConfigurationIsWrittenThenChecked()
        {
            Open(Meters);
            manager.Identify(1);
            var miu = CybleManager.GetCyble("12345678");
            var blocks = new List<byte> { 0x01, 0x03, 0x09 };
            var read = manager.ReadParameterBlockSynchro(miu, blocks).ToList();
            Assert.Equal(new[] { "1000", "CUSTOMER0001", "10000" }, read.Select(param => param.Value));

            var control = ParametersControlManager.GetInstance();
            control.EventSender = this;
            var parameters = read.Select(param => (IDataParameter)new DataParameter(param)).ToList();
            foreach (var change in new[] { "5", "NEWCUSTOMER1", "2500" }.Select((value, i) => new { value, i }))
            {
                parameters[change.i].Update = change.value;
                parameters[change.i].ToUpdate = true;
            }
            control.AddParametersControl(miu.ProductType, miu.Id, parameters);
            manager.Operation(miu, UtilsFrameManager.Cmd.WriteConfig, new WriteConfigParameters(parameters));
            manager.Operation(miu.Id, UtilsFrameManager.Cmd.ReadConfig);
            var config = (ConfigReadFrame)manager.CybleFrame(miu.Id, UtilsFrameManager.Frame.ConfigReadFrame);
            control.Control(config.MiuId, config.TimeStamp, config.GetDataParameters(blocks));

            Assert.Equal(new[] { "1000", "NEWCUSTOMER1", "2500" }, config.GetDataParameters(blocks).Select(param => param.Value));
            var check = (EventParametersControl)events.Single();
            Assert.Equal("12345678", check.Miu);
            var error = check.ErrorList.Single();
            Assert.Equal(new[] { "5", "1000" }, new[] { error.Expected, error.Actual });
        }
    }
}
