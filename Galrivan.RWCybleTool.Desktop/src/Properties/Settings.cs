using System.Configuration;

namespace Galrivan.RWCybleTool.Desktop.Properties
{
    /// <summary>
    /// The program's settings, from the applicationSettings section of its .config file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Intelis meters count water continuously (Water Manufacturer option).
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool IntelisContinuousWater => (bool)this[nameof(IntelisContinuousWater)];

        /// <summary>
        /// The reversed meter alarm of Intelis meters is ignored (Water Manufacturer option).
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool IntelisIgnoreReversedMeter => (bool)this[nameof(IntelisIgnoreReversedMeter)];
    }
}
