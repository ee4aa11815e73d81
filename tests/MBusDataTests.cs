/*
 * Checks the library's byte-level conversions on arrays built inline, with no bus or device: BCD
 * and integer transformers, date types F to J, M-Bus radio headers, product and norm lookup from
 * version and manufacturer, and volume and pulse-weight converters. Each test calls the converters
 * directly and compares exact bytes, strings or values, often both ways round.
 */
using System;
using System.Globalization;
using System.Threading;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Transformer;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// The M-Bus data rules of Galrivan.RWCybleTool.Utils on bytes made here.
    /// </summary>
    public class MBusDataTests
    {
        public MBusDataTests()
        {
            new LoggerTool();
            // The culture is pinned to en-US so that expected strings such as "1234.56" and
            // "12.345" use a dot as the decimal separator whatever the machine's culture is.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
        }

        [Fact]
        public void BcdAndIntegersAreLittleEndian()
        {
            var bcd = new BCDTransformer(4);
            // Little-endian BCD: the digit pairs of "12345678" go least significant first, so 78
            // comes first and 12 last, and TransformData reverses this.
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, bcd.TransformValue("12345678"));
            Assert.Equal(12345678, bcd.TransformData(new byte[] { 0x78, 0x56, 0x34, 0x12 }));
            Assert.Equal(-234L, Utils.Utils.FromBcdToLong(new byte[] { 0x34, 0xF2 }, 2));

            Assert.Equal(0x123456, new IntegerTransformer(3).TransformData(new byte[] { 0x56, 0x34, 0x12 }));
            // With two bytes, -1 becomes all ones, while 70000 exceeds the largest two-byte value
            // (65535), so the test expects an OverflowException and no truncation.
            Assert.Equal(new byte[] { 0xFF, 0xFF }, new IntegerTransformer(2).TransformValue(-1));
            Assert.Throws<OverflowException>(() => new IntegerTransformer(2).TransformValue(70000));
        }

        [Fact]
        public void DatesOfTypesFGHIJ()
        {
            var date = new DateTime(2023, 5, 17, 14, 30, 0);
            // Type G: year 23 splits into its 3 low bits beside the day and 4 high bits beside the month.
            Assert.Equal(new byte[] { 17 + 7 * 32, 5 + 2 * 16 }, new DateTypeGConverter().TransformValue(date));

            // Type F is minute and hour followed by the same day and month bytes as type G: 23 is
            // binary 10111, giving 17 + 7·32 = 241 and 5 + 2·16 = 37.
            var f = new DateTypeFConverter();
            Assert.Equal(new byte[] { 30, 14, 241, 37 }, f.TransformValue(date));
            // Length must equal the size of what TransformValue produces, four bytes here.
            Assert.Equal(f.Length, f.TransformValue(date).Length);
            Assert.Equal(date, f.TransformData(new byte[] { 30, 14, 241, 37 }));

            var withSeconds = date.AddSeconds(9);
            var h = new DateTypeHConverter();
            // A round trip with 9 seconds checks that type H keeps the seconds, which the four
            // bytes of type F have no room for.
            Assert.Equal(withSeconds, h.TransformData(h.TransformValue(withSeconds)));

            // Type I, a winter Monday of a leap year in week 3: leap flag, weekday and week number.
            var winter = new DateTime(2024, 1, 15, 10, 20, 30);
            var i = new DateTypeIConverter();
            Assert.Equal(new byte[] { 0x80 | 30, 0x40 | 20, (1 << 5) | 10, 15, 1 + 3 * 16, 0x40 | 3 }, i.TransformValue(winter));
            Assert.Equal(winter, i.TransformData(i.TransformValue(winter)));

            // Type J holds only second, minute and hour, so the date part comes back as 1 January
            // of year 1, DateTime's minimum.
            Assert.Equal(new DateTime(1, 1, 1, 10, 20, 30), new DateTypeJConverter().TransformData(new byte[] { 30, 20, 10 }));
        }

        [Fact]
        public void HeadersGiveManufacturerDeviceAndPendingAlarms()
        {
            // Short header: manufacturer ITW, version 0x32, water, status byte with battery and removal.
            var shortHeader = new MBusRFHeader(new byte[] { 0x2E, 0x44, 0x97, 0x26, 0x78, 0x56, 0x34, 0x12, 0x32, 0x07, 0x7A, 0x01, 0x14 });
            // The manufacturer is read from bytes 2 and 3 little-endian: 0x97 then 0x26 gives
            // 0x2697.
            Assert.Equal(0x2697, shortHeader.Manufacturer);
            Assert.Equal("ITW", Cyble.ManufacturerCode(shortHeader.Manufacturer));
            Assert.Equal(0x32, shortHeader.Version);
            Assert.Equal(0x07, shortHeader.Device);
            Assert.False(shortHeader.IsLongHeader);
            Assert.Equal(new[] { EAlarmType.AlarmBattery, EAlarmType.AlarmRealTimeRemoval }, shortHeader.PendingAlarms);

            // Long header: the meter address follows, and the status byte moves 8 bytes on.
            var longHeader = new MBusRFHeader(new byte[] { 0x2E, 0x44, 0x97, 0x26, 0x78, 0x56, 0x34, 0x12, 0x32, 0x07, 0x72,
                0x21, 0x43, 0x65, 0x87, 0x97, 0x26, 0x14, 0x16, 0x01, 0x08 });
            Assert.True(longHeader.IsLongHeader);
            // The meter address that follows 0x72 is BCD, least significant first: 21 43 65 87
            // reads "87654321".
            Assert.Equal("87654321", longHeader.Meter);
            Assert.Equal(new[] { EAlarmType.AlarmPermanent }, longHeader.PendingAlarms);
        }

        [Fact]
        public void ProductsAndNormsComeFromVersionAndManufacturer()
        {
            // Version 0x32 gives IntelisMBus with one manufacturer and Unknown with another, so
            // the lookup depends on both values, not on the version alone.
            Assert.Equal(ProductType.IntelisMBus, ProductHelper.VersionToProduct(0x32, 0x2697));
            Assert.Equal(ProductType.CybleSC, ProductHelper.VersionToProduct(0x14, 0x2692));
            Assert.Equal(ProductType.Echodis, ProductHelper.VersionToProduct(0x0c, 0x1234));
            Assert.Equal(ProductType.Unknown, ProductHelper.VersionToProduct(0x32, 0x477));
            Assert.Equal(FrameManager.Norm.Dsmr2, ProductHelper.VersionToNorm(0x23, "ITW"));
            Assert.Equal(FrameManager.Norm.MBus1_4, ProductHelper.VersionToNorm(0x14, "ACW"));
            // An unlisted version is expected to give Unknown rather than an exception.
            Assert.Equal(ProductType.Unknown, ProductHelper.ProductType(0x99));
        }

        [Fact]
        public void VolumesAndPulseWeights()
        {
            var wired = VolumeConverter.Converter(EnumModuleCom.MBusWired);
            // For the wired module, a second argument of 4 gives two decimals: 123456 becomes
            // "1234.56", and ConvertBack restores "123456".
            Assert.Equal("1234.56", wired.Convert(123456, 4));
            Assert.Equal("123456", wired.ConvertBack("1234.56", 4));

            var radio = VolumeConverter.Converter(EnumModuleCom.OmsRF);
            Assert.Equal("0.0001 - 0.1 l/p", radio.Description(3));
            // The pulse weight of index 3 starts at 0.0001, and 1.5 / 0.0001 = 15000 pulses.
            Assert.Equal(15000, radio.VolumeInPulse(1.5, 3));
            // These inputs differ in their number of decimals (3, 8 and 7). Radio gives 4 and 0
            // for 3 and 7 decimals, and throws IndexOutOfRangeException for 8; wired throws
            // already for 7.
            Assert.Equal(4, radio.PulseValueFromVolume("12.345"));
            Assert.Throws<IndexOutOfRangeException>(() => radio.PulseValueFromVolume("1.23456789"));
            Assert.Equal(0, radio.PulseValueFromVolume("1.2345678"));
            Assert.Throws<IndexOutOfRangeException>(() => wired.PulseValueFromVolume("1.2345678"));
        }
    }
}
