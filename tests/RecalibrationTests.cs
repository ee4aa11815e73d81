/*
 * Runs UltrasonicRecalibrationProcess over a WaterMeterRecalibrationFabric built on the
 * FrameManager from a MeterBus holding three meters, with results written to a fresh temp folder.
 * Process identifies a meter by address and initializes the process with the Cyble of the given
 * id. Blocks reads blocks back through the same manager to check what each step wrote. One test
 * walks a meter through every step to the result file. The other stops on water temperature and
 * checks that the cancel leaves K untouched and writes no result, and that a non-ultrasonic
 * product is refused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Fabric;
using Galrivan.RWCybleTool.Utils.Cyble;
using Xunit;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// The recalibration of ultrasonic Intelis meters of the stand-in, through the process
    /// and the fabric as the recalibration page builds them.
    /// </summary>
    public class RecalibrationTests : IDisposable
    {
        /// <summary>
        /// Ultrasonic Intelis meters (DN 15, Q3 2.5, R 160), K 1 and Clq 100 written only while
        /// unlocked: at 4 the water is at 20 °C, at 5 at 35 °C. A Cyble at 6.
        /// </summary>
        private static readonly string Meters = MeterBus.Meters(
            MeterBus.Meter(4, "11111111", "32", "00", Ultrasonic("00 00 A0 41")),
            MeterBus.Meter(5, "22222222", "32", "00", Ultrasonic("00 00 0C 42")),
            MeterBus.Meter(6, "33333333", "14", "00", ""));

        /// <summary>
        /// A unique folder per test instance, so the "exactly one result file" check sees only this
        /// test's output; Dispose deletes it with its contents.
        /// </summary>
        private readonly string results = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly MeterBus bus = new MeterBus(Meters);
        private readonly FrameManager manager;

        public RecalibrationTests()
        {
            Directory.CreateDirectory(results);
            manager = bus.Desktop();
        }

        public void Dispose()
        {
            bus.Dispose();
            Directory.Delete(results, true);
        }

        /// <summary>
        /// Builds the block set of one ultrasonic meter. Only the water temperature bytes in block
        /// 70 differ between meters; blocks 71 and 72 start as K 1 and Clq 100.
        /// </summary>
        private static string Ultrasonic(string temperature)
        {
            return "<Block id=\"11\">00</Block><Block id=\"14\">00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00</Block>" +
                "<Block id=\"70\">00 00 00 00 " + temperature + "</Block><Block id=\"71\" access=\"locked\">00 00 80 3F</Block>" +
                "<Block id=\"72\" access=\"locked\">00 00 C8 42</Block><Block id=\"7B\">19 00 0F 10</Block>";
        }

        /// <summary>
        /// Identification at the address comes before the process is built. InitializeProcess then
        /// reads the meter's profile, which the test checks as DN, Q3 and ratio.
        /// </summary>
        private UltrasonicRecalibrationProcess Process(int address, string id)
        {
            manager.Identify(address);
            var process = new UltrasonicRecalibrationProcess(new WaterMeterRecalibrationFabric(manager, results));
            process.InitializeProcess(CybleManager.GetCyble(id));
            return process;
        }

        /// <summary>
        /// Returns the block values as strings, in the order of the requested block numbers.
        /// </summary>
        private IEnumerable<string> Blocks(string id, params byte[] blocks)
        {
            return manager.ReadBlocksFrame(CybleManager.GetCyble(id), blocks.ToList()).Select(param => param.Value);
        }

        [Fact]
        public void UltrasonicMeterIsRecalibratedStepByStep()
        {
            var process = Process(4, "11111111");
            Assert.Equal(RecalibrationStep.UserCheckMeterProfile, process.CurrentProcessStep);
            Assert.Equal(new object[] { (byte)15, 2.5f, (ushort)160 }, new object[] { process.MeterDn, process.MeterQ3, process.Ratio });

            process.ExecuteNextStep();
            Assert.True(process.MeterInTestMode);
            // Entering test mode sets block 0x11 to "8"; finishing at 215 sets it back to "0".
            Assert.Equal("8", Blocks("11111111", 0x11).Single());

            process.ExecuteNextStep();
            Assert.Equal(20f, process.WaterTemperature);
            Assert.Equal(RecalibrationStep.UserInputMeasureResult, process.CurrentProcessStep);

            process.ErrorAtQ3 = 2f;
            process.ErrorAtQ2 = 3.5f;
            process.ExecuteNextStep();
            Assert.Equal(RecalibrationStep.UserCheckRecalibration, process.CurrentProcessStep);
            // The values are parsed with the current culture before the tolerant comparisons, to 5
            // and 3 decimal places.
            var written = Blocks("11111111", 0x71, 0x72).Select(value => float.Parse(value, CultureInfo.CurrentCulture)).ToList();
            // A 2 % error at Q3 with K 1 should give K = 1 / 1.02, about 0.98039.
            Assert.Equal(1f / 1.02f, written[0], 5);
            Assert.Equal(50f, written[1], 3);
            // Block 0x14 started as twenty zero bytes; reading back anything other than forty zero
            // characters shows this step rewrote it.
            Assert.NotEqual(new string('0', 40), Blocks("11111111", 0x14).Single());

            process.ExecuteNextStep();
            Assert.Equal(RecalibrationStep.ProcessFinished, process.CurrentProcessStep);
            Assert.False(process.MeterInTestMode);
            Assert.Equal("0", Blocks("11111111", 0x11).Single());

            // Single requires exactly one result file. Lines are trimmed so that indented XML
            // elements match the expected strings exactly.
            var result = File.ReadAllLines(Directory.GetFiles(results).Single()).Select(line => line.Trim()).ToList();
            Assert.Contains("<MeterId>11111111</MeterId>", result);
            Assert.Contains("<WaterTemperature>20</WaterTemperature>", result);
            Assert.Contains("<ErrorAtQ3>2</ErrorAtQ3>", result);
            Assert.Contains("<ErrorAtQ2>3.5</ErrorAtQ2>", result);
            Assert.Contains("<K>1</K>", result);
            Assert.Contains("<Clq>100</Clq>", result);
            // Once ProcessFinished is reached, any further step throws.
            Assert.Throws<InvalidOperationException>(() => process.ExecuteNextStep());
        }

        [Fact]
        public void WaterOutOfRangeStopsTheProcessAndOtherProductsAreRefused()
        {
            var process = Process(5, "22222222");
            process.ExecuteNextStep();
            process.ExecuteNextStep();
            Assert.Equal(35f, process.WaterTemperature);
            Assert.False(process.WaterTemperatureOk);
            process.ExecuteNextStep();
            // With WaterTemperatureOk false, the step does not advance past CheckWaterTemperature.
            Assert.Equal(RecalibrationStep.CheckWaterTemperature, process.CurrentProcessStep);
            process.CancelProcess();
            Assert.Equal("0", Blocks("22222222", 0x11).Single());
            // Cancelling after the temperature check leaves K at "1" and writes no result file.
            Assert.Equal("1", Blocks("22222222", 0x71).Single());
            Assert.Empty(Directory.GetFiles(results));

            // The meter at 6 has a different product code, so building a process for it throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => Process(6, "33333333"));
        }
    }
}
