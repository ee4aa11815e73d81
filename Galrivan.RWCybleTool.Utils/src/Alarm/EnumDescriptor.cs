/*
 * Translates configuration and unit enum values into display strings and back again, using one
 * lookup table per enum type. The static constructor sets the culture and then fills each table
 * from ResxStrings once, before any member of the class is used. The Description extension methods
 * read a table forward and return an empty string for a value that has no entry. The Parser
 * extension methods search the same table backwards by exact ordinal text match and fall back to a
 * fixed member of each enum when nothing matches. As long as no two entries in a table share a
 * string, a string produced by Description parses back to the value it came from.
 */
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrivan.RWCybleTool.Utils.Alarm
{
    /// <summary>
    /// Every overload is an extension method called on the enum itself, as value.Description() or
    /// value.Parser(text), and the type of that receiver picks which table is used.
    /// </summary>
    public static class EnumDescriptor
    {
        /// <summary>
        /// The constructor is the only code that writes to the tables; afterwards they are only
        /// read. The readonly modifier fixes the reference, not the contents. Each table serves
        /// both Description and Parser, so a new enum member gets a description and becomes
        /// parseable only once the constructor sets its entry.
        /// </summary>
        private static readonly Dictionary<ConfigBaudrate, string> dictionaryBaudrate = new Dictionary<ConfigBaudrate, string>();
        /// <summary>
        /// Its Parser falls back to Repeater, not to Optical, the first entry the constructor sets.
        /// </summary>
        private static readonly Dictionary<ConfigConnectorType, string> dictionaryConnectorType = new Dictionary<ConfigConnectorType, string>();
        private static readonly Dictionary<ConfigConnectionType, string> dictionaryConnectionType = new Dictionary<ConfigConnectionType, string>();
        private static readonly Dictionary<ConfigScanningMode, string> dictionaryScanningMode = new Dictionary<ConfigScanningMode, string>();
        /// <summary>
        /// Kept apart from the EnumVolumeUnit table, though both map a cubic-metre member to
        /// ResxStrings.VolumeUnitsM3. This causes no clash because each Parser searches only its
        /// own table.
        /// </summary>
        private static readonly Dictionary<Units.VolumeUnits, string> dictionaryVolumeUnits = new Dictionary<Units.VolumeUnits, string>();
        private static readonly Dictionary<EnumProductGeneration, string> dictionaryProductGeneration = new Dictionary<EnumProductGeneration, string>();
        /// <summary>
        /// Shares ResxStrings.Monthly with the flow period table. Each parser resolves that text
        /// within its own enum type only.
        /// </summary>
        private static readonly Dictionary<EnumBillingType, string> dictionaryBillingType = new Dictionary<EnumBillingType, string>();
        private static readonly Dictionary<EnumFlowPeriod, string> dictionaryFlowPeriod = new Dictionary<EnumFlowPeriod, string>();
        private static readonly Dictionary<EnumFlowUnit, string> dictionaryFlowUnit = new Dictionary<EnumFlowUnit, string>();
        private static readonly Dictionary<EnumVolumeUnit, string> dictionaryVolumeUnit = new Dictionary<EnumVolumeUnit, string>();
        private static readonly Dictionary<EnumTemperatureUnit, string> dictionaryTemperatureUnit = new Dictionary<EnumTemperatureUnit, string>();
        /// <summary>
        /// Keys here pair a number with an optional PositiveOnly variant. Each variant has its own
        /// string, so the pair stays distinguishable when parsed back.
        /// </summary>
        private static readonly Dictionary<EnumFdr, string> dictionaryFdr = new Dictionary<EnumFdr, string>();
        private static readonly Dictionary<EnumFdrUnit, string> dictionaryFdrUnit = new Dictionary<EnumFdrUnit, string>();
        private static readonly Dictionary<EnumFlowConfig, string> dictionaryFlowConfig = new Dictionary<EnumFlowConfig, string>();

        /// <summary>
        /// The runtime runs this once, before the first access to any member of the class, even
        /// when several threads reach the class at the same time. If it throws, every later use of
        /// the class throws TypeInitializationException.
        /// </summary>
        static EnumDescriptor()
        {
            // Called before any ResxStrings property is read. Each string is read once and kept in
            // the tables, so the values stored are the ones in effect at this moment, and a later
            // change is not seen by Description or Parser.
            Configuration.SetCulture();

            // ConfigBaudrate
            dictionaryBaudrate[ConfigBaudrate.Default] = ResxStrings.Default;
            // The indexer assigns rather than adds, so setting the same key twice would keep the
            // last string instead of throwing.
            dictionaryBaudrate[ConfigBaudrate.All] = ResxStrings.BaudrateAll;
            dictionaryBaudrate[ConfigBaudrate.Rate300] = ResxStrings.Baudrate300;
            dictionaryBaudrate[ConfigBaudrate.Rate600] = ResxStrings.Baudrate600;
            dictionaryBaudrate[ConfigBaudrate.Rate1200] = ResxStrings.Baudrate1200;
            dictionaryBaudrate[ConfigBaudrate.Rate2400] = ResxStrings.Baudrate2400;
            dictionaryBaudrate[ConfigBaudrate.Rate4800] = ResxStrings.Baudrate4800;
            dictionaryBaudrate[ConfigBaudrate.Rate9600] = ResxStrings.Baudrate9600;
            dictionaryBaudrate[ConfigBaudrate.Rate19200] = ResxStrings.Baudrate19200;
            dictionaryBaudrate[ConfigBaudrate.Rate38400] = ResxStrings.Baudrate38400;

            // ConfigConnectorType
            dictionaryConnectorType[ConfigConnectorType.Optical] = ResxStrings.MBusOptical;
            dictionaryConnectorType[ConfigConnectorType.OpticalWithWakeUp] = ResxStrings.MBusOpticalWithWakeUp;
            dictionaryConnectorType[ConfigConnectorType.Repeater] = ResxStrings.MBusRepeater;
            dictionaryConnectorType[ConfigConnectorType.RepeaterUSB] = ResxStrings.MBusRepeaterUSB;
            dictionaryConnectorType[ConfigConnectorType.InductiveHead] = ResxStrings.MBusInductiveHead;

            // ConfigConnectionType
            dictionaryConnectionType[ConfigConnectionType.PointToPoint] = ResxStrings.ConnectionPointToPoint;
            dictionaryConnectionType[ConfigConnectionType.PrimaryAddress] = ResxStrings.ConnectionPrimaryAddress;
            dictionaryConnectionType[ConfigConnectionType.SecondaryAddress] = ResxStrings.ConnectionSecondaryAddress;
            dictionaryConnectionType[ConfigConnectionType.Scanning] = ResxStrings.ConnectionScanning;

            // ConfigScanningMode
            dictionaryScanningMode[ConfigScanningMode.PrimaryAddress] = ResxStrings.ScanningPrimaryAddress;
            dictionaryScanningMode[ConfigScanningMode.SecondaryAddress] = ResxStrings.ScanningSecondaryAddress;

            // VolumeUnits
            dictionaryVolumeUnits[Units.VolumeUnits.L] = ResxStrings.VolumeUnitsLiter;
            dictionaryVolumeUnits[Units.VolumeUnits.M3] = ResxStrings.VolumeUnitsM3;

            // EnumProductGeneration
            dictionaryProductGeneration[EnumProductGeneration.MBusV2] = ResxStrings.ProductGenerationMBusV2;
            dictionaryProductGeneration[EnumProductGeneration.Oms] = ResxStrings.ProductGenerationOms;
            dictionaryProductGeneration[EnumProductGeneration.Dsmr2] = ResxStrings.ProductGenerationDsmr;
            dictionaryProductGeneration[EnumProductGeneration.Dsmr4] = ResxStrings.ProductGenerationDsmr4;
            dictionaryProductGeneration[EnumProductGeneration.Intelis] = ResxStrings.ProductGenerationIntelis;

            // BillingType
            dictionaryBillingType[EnumBillingType.Disabled] = ResxStrings.Disabled;
            dictionaryBillingType[EnumBillingType.Monthly] = ResxStrings.Monthly;
            dictionaryBillingType[EnumBillingType.BiMonthly] = ResxStrings.BiMonthly;
            dictionaryBillingType[EnumBillingType.Free] = ResxStrings.Free;

            //FlowPeriod
            dictionaryFlowPeriod[EnumFlowPeriod.Monthly] = ResxStrings.Monthly;
            dictionaryFlowPeriod[EnumFlowPeriod.Weekly] = ResxStrings.Weekly;
            dictionaryFlowPeriod[EnumFlowPeriod.Daily] = ResxStrings.Daily;
            dictionaryFlowPeriod[EnumFlowPeriod.Hourly] = ResxStrings.Hourly;

            // FlowUnit
            dictionaryFlowUnit[EnumFlowUnit.Meter3Hour] = ResxStrings.FlowUnitsM3PerHour;
            dictionaryFlowUnit[EnumFlowUnit.ImpGalMin] = ResxStrings.FlowUnitsImpGalPerMin;
            dictionaryFlowUnit[EnumFlowUnit.UsGalMin] = ResxStrings.FlowUnitsUsGalPerMin;
            dictionaryFlowUnit[EnumFlowUnit.CuFtMin] = ResxStrings.FlowUnitsCuFtPerMin;

            // VolumeUnit
            dictionaryVolumeUnit[EnumVolumeUnit.Meter3] = ResxStrings.VolumeUnitsM3;
            dictionaryVolumeUnit[EnumVolumeUnit.ImpGal] = ResxStrings.VolumeUnitsImpGal;
            dictionaryVolumeUnit[EnumVolumeUnit.UsGal] = ResxStrings.VolumeUnitsUsGal;
            dictionaryVolumeUnit[EnumVolumeUnit.CuFt] = ResxStrings.VolumeUnitsCuFt;

            // TemperatureUnit
            dictionaryTemperatureUnit[EnumTemperatureUnit.Celsius] = ResxStrings.Celsius;
            dictionaryTemperatureUnit[EnumTemperatureUnit.Fahrenheit] = ResxStrings.Fahrenheit;

            // EnumFdr
            dictionaryFdr[EnumFdr.Fdr56] = ResxStrings.Fdr56;
            dictionaryFdr[EnumFdr.Fdr108PositiveOnly] = ResxStrings.Fdr108PositiveOnly;
            dictionaryFdr[EnumFdr.Fdr108] = ResxStrings.Fdr108;
            dictionaryFdr[EnumFdr.Fdr216PositiveOnly] = ResxStrings.Fdr216PositiveOnly;
            dictionaryFdr[EnumFdr.Fdr216] = ResxStrings.Fdr216;

            // EnumFdrUnit
            dictionaryFdrUnit[EnumFdrUnit.Fdr1Turn] = ResxStrings.Fdr1Turn;
            dictionaryFdrUnit[EnumFdrUnit.Fdr10Turns] = ResxStrings.Fdr10Turns;
            dictionaryFdrUnit[EnumFdrUnit.Fdr100Turns] = ResxStrings.Fdr100Turns;
            dictionaryFdrUnit[EnumFdrUnit.Fdr1000Turns] = ResxStrings.Fdr1000Turns;
            dictionaryFdrUnit[EnumFdrUnit.Fdr10000Turns] = ResxStrings.Fdr10000Turns;

            // EnumFlowConfig
            dictionaryFlowConfig[EnumFlowConfig.Instantaneous] = ResxStrings.FlowInstantaneous;
            dictionaryFlowConfig[EnumFlowConfig.Average] = ResxStrings.FlowAverage;
        }

        #region Description Methods

        /// <summary>
        /// Returns the description of a ConfigBaudrate.
        /// </summary>
        /// <param name="key">An enum</param>
        public static string Description(this ConfigBaudrate key)
        {
            // A member with no entry, such as an integer cast to ConfigBaudrate that matches none
            // of the keys set above, yields an empty string rather than a KeyNotFoundException.
            // For example, ConfigBaudrate.Rate9600 returns the text stored from
            // ResxStrings.Baudrate9600.
            return dictionaryBaudrate.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        /// <summary>
        /// Returns the description of a ConfigConnectorType.
        /// </summary>
        /// <param name="key">An enum</param>
        public static string Description(this ConfigConnectorType key)
        {
            // Same lookup on the connector table; all five members set in the constructor have an
            // entry.
            return dictionaryConnectorType.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        /// <summary>
        /// Returns the description of a ConfigConnectionType.
        /// </summary>
        /// <param name="key">An enum</param>
        public static string Description(this ConfigConnectionType key)
        {
            // Same lookup on the connection table, with four mapped members.
            return dictionaryConnectionType.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        /// <summary>
        /// Returns the description of a ConfigScanningMode.
        /// </summary>
        /// <param name="key">An enum</param>
        public static string Description(this ConfigScanningMode key)
        {
            // Only PrimaryAddress and SecondaryAddress are mapped; any other value returns an
            // empty string.
            return dictionaryScanningMode.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this Units.VolumeUnits key)
        {
            // Units.VolumeUnits.L and M3 are the only keys; other values give an empty string.
            return dictionaryVolumeUnits.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumProductGeneration key)
        {
            // Dsmr2 maps to ResxStrings.ProductGenerationDsmr, the one key here whose resource
            // name does not carry its number.
            return dictionaryProductGeneration.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumBillingType key)
        {
            // Disabled and Free are mapped alongside the two periodic billing types.
            return dictionaryBillingType.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumFlowPeriod key)
        {
            // The Monthly text returned here is the same string that EnumBillingType.Monthly
            // returns.
            return dictionaryFlowPeriod.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumFlowUnit key)
        {
            // Four flow units are mapped, each to its own per-time resource string.
            return dictionaryFlowUnit.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumVolumeUnit key)
        {
            // EnumVolumeUnit.Meter3 and Units.VolumeUnits.M3 return the same string, each from its
            // own table.
            return dictionaryVolumeUnit.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumTemperatureUnit key)
        {
            // Only Celsius and Fahrenheit are mapped.
            return dictionaryTemperatureUnit.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumFdr key)
        {
            // Each of the five Fdr members has its own string, including the PositiveOnly
            // variants.
            return dictionaryFdr.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumFdrUnit key)
        {
            // The turn-count members from 1 to 10000 are each mapped separately.
            return dictionaryFdrUnit.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }

        public static string Description(this EnumFlowConfig key)
        {
            // Instantaneous and Average are the only mapped members.
            return dictionaryFlowConfig.TryGetValue(key, out string resultat) ? resultat : string.Empty;
        }
        #endregion Description Methods

        #region Parser Methods

        /// <summary>
        /// Returns the corresponding ConfigBaudrate to the string.
        /// </summary>
        /// <param name="obj">An Enum ConfigBaudrate</param>
        /// <param name="value">A text</param>
        /// <returns>A ConfigBaudrate</returns>
        public static ConfigBaudrate Parser(this ConfigBaudrate obj, string value)
        {
            // ContainsValue and First both compare strings ordinally, so whenever the guard
            // passes, First finds a match and cannot throw. The search makes two linear passes
            // over the table. Matching is exact and case-sensitive: text that differs only in case
            // or surrounding spaces falls back to Default. The receiver only selects this
            // overload, and the result depends on value alone. For example, the text of
            // ResxStrings.Baudrate9600 returns Rate9600.
            return dictionaryBaudrate.ContainsValue(value) ? dictionaryBaudrate.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : ConfigBaudrate.Default;
        }

        /// <summary>
        /// Returns the corresponding ConfigConnectionType to the string.
        /// </summary>
        /// <param name="obj">An Enum ConfigConnectionType</param>
        /// <param name="value">A text</param>
        /// <returns>A ConfigConnectionType</returns>
        public static ConfigConnectionType Parser(this ConfigConnectionType obj, string value)
        {
            // Unmatched text gives PrimaryAddress, not PointToPoint, the first entry the
            // constructor sets.
            return dictionaryConnectionType.ContainsValue(value) ? dictionaryConnectionType.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : ConfigConnectionType.PrimaryAddress;
        }

        /// <summary>
        /// Returns the corresponding ConfigConnectorType to the string.
        /// </summary>
        /// <param name="obj">An Enum ConfigConnectorType</param>
        /// <param name="value">A text</param>
        /// <returns>A ConfigConnectorType</returns>
        public static ConfigConnectorType Parser(this ConfigConnectorType obj, string value)
        {
            // Unmatched text gives Repeater, so a caller cannot tell a parsed Repeater from a
            // failed match.
            return dictionaryConnectorType.ContainsValue(value) ? dictionaryConnectorType.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : ConfigConnectorType.Repeater;
        }

        /// <summary>
        /// Returns the corresponding ConfigScanningMode to the string.
        /// </summary>
        /// <param name="obj">An Enum ConfigScanningMode</param>
        /// <param name="value">A text</param>
        /// <returns>A ConfigScanningMode</returns>
        public static ConfigScanningMode Parser(this ConfigScanningMode obj, string value)
        {
            // Unmatched text gives PrimaryAddress, which is also a valid parsed result.
            return dictionaryScanningMode.ContainsValue(value) ? dictionaryScanningMode.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : ConfigScanningMode.PrimaryAddress;
        }

        public static Units.VolumeUnits Parser(this Units.VolumeUnits obj, string value)
        {
            // Falls back to L. The cubic-metre text matches M3 here and Meter3 only in the
            // EnumVolumeUnit overload.
            return dictionaryVolumeUnits.ContainsValue(value) ? dictionaryVolumeUnits.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : Units.VolumeUnits.L;
        }

        public static EnumProductGeneration Parser(this EnumProductGeneration obj, string value)
        {
            // If two entries in one table held the same string, First would return whichever the
            // dictionary enumerates first. Unmatched text gives MBusV2.
            return dictionaryProductGeneration.ContainsValue(value) ? dictionaryProductGeneration.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumProductGeneration.MBusV2;
        }

        public static EnumBillingType Parser(this EnumBillingType obj, string value)
        {
            // The Monthly text parses to EnumBillingType.Monthly here and to
            // EnumFlowPeriod.Monthly in that overload, since each parser sees only its own table.
            // Unmatched text gives Disabled.
            return dictionaryBillingType.ContainsValue(value) ? dictionaryBillingType.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumBillingType.Disabled;
        }

        public static EnumFlowPeriod Parser(this EnumFlowPeriod obj, string value)
        {
            // Unmatched text gives Monthly, so an unknown period reads as monthly.
            return dictionaryFlowPeriod.ContainsValue(value) ? dictionaryFlowPeriod.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumFlowPeriod.Monthly;
        }

        public static EnumFlowUnit Parser(this EnumFlowUnit obj, string value)
        {
            // Unmatched text gives Meter3Hour.
            return dictionaryFlowUnit.ContainsValue(value) ? dictionaryFlowUnit.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumFlowUnit.Meter3Hour;
        }

        public static EnumVolumeUnit Parser(this EnumVolumeUnit obj, string value)
        {
            // Unmatched text gives Meter3.
            return dictionaryVolumeUnit.ContainsValue(value) ? dictionaryVolumeUnit.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumVolumeUnit.Meter3;
        }

        public static EnumTemperatureUnit Parser(this EnumTemperatureUnit obj, string value)
        {
            // Unmatched text gives Celsius.
            return dictionaryTemperatureUnit.ContainsValue(value) ? dictionaryTemperatureUnit.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumTemperatureUnit.Celsius;
        }

        public static EnumFdr Parser(this EnumFdr obj, string value)
        {
            // Falls back to Fdr56. A PositiveOnly text parses only to its own variant, never to
            // the plain 108 or 216 member.
            return dictionaryFdr.ContainsValue(value) ? dictionaryFdr.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumFdr.Fdr56;
        }

        public static EnumFdrUnit Parser(this EnumFdrUnit obj, string value)
        {
            // Unmatched text gives Fdr1Turn, the smallest turn count in the table.
            return dictionaryFdrUnit.ContainsValue(value) ? dictionaryFdrUnit.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumFdrUnit.Fdr1Turn;
        }

        public static EnumFlowConfig Parser(this EnumFlowConfig obj, string value)
        {
            // Unmatched text gives Instantaneous. Like every Parser here, a string from
            // Description parses back to the member it came from.
            return dictionaryFlowConfig.ContainsValue(value) ? dictionaryFlowConfig.First(arg => string.CompareOrdinal(value, arg.Value) == 0).Key : EnumFlowConfig.Instantaneous;
        }

        #endregion Parser Methods
    }
}
