/*
 * Holds the connection settings edited in the connect view and carries them to and from the static
 * Configuration. Initialize fills the three pick lists with enum descriptions, then Cancel loads
 * the saved values. The view edits the copies here, and SaveInConfiguration writes them back. Enum
 * settings live here only as their description text and are parsed back into enums whenever they
 * are compared or saved. IsDefaultConfiguration, and CanUndo through it, tell whether the edits
 * differ from what is saved.
 */
namespace Galrivan.RWCybleTool.Desktop.ViewModel.Connect
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Galrivan.Mcn.Utils.Wpf;
    using Galrivan.RWCybleTool.Utils;
    using Galrivan.RWCybleTool.Utils.Alarm;

    /// <summary>
    /// Connection settings: point to point, primary or secondary address, or a scan of the bus, with
    /// the addresses, the scan range and the baud rate. Values go to and come from Configuration.
    /// </summary>
    public class SettingDataContext : INotifyPropertyChanged
    {
        /// <summary>
        /// The three elements start empty, with no list and no value, until Initialize runs.
        /// </summary>
        public SettingDataContext()
        {
            this.ConnectionTypes = new ViewElement<string>();
            this.ScanningModes = new ViewElement<string>();
            this.Rates = new ViewElement<string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewElement<string> ConnectionTypes { get; set; }

        public ViewElement<string> ScanningModes { get; set; }

        public ViewElement<string> Rates { get; set; }

        public int PrimaryAddress { get; set; }

        public int SecondaryAddress { get; set; }

        public bool ScanAllPorts { get; set; }

        public int ScanFromPort { get; set; }

        public int ScanToPort { get; set; }

        public ConfigConnectionType Connection
        {
            // The enum is recovered from the description picked in the view. Descriptions keeps
            // each text once, so each text in the list leads back to one value.
            get { return EnumDescriptor.Parser(ConfigConnectionType.PointToPoint, this.ConnectionTypes.Value); }
        }

        internal bool CanUndo
        {
            // True as soon as one field differs from Configuration. For example, changing
            // PrimaryAddress from 1 to 5 without saving makes it true.
            get { return !this.IsDefaultConfiguration(); }
        }

        internal void Initialize(ConnectDataContext connect)
        {
            // The lists are filled first, then Cancel picks the saved values, so the view opens on
            // the current settings.
            this.ConnectionTypes.ValueList = Descriptions<ConfigConnectionType>(EnumDescriptor.Description);
            this.ScanningModes.ValueList = Descriptions<ConfigScanningMode>(EnumDescriptor.Description);
            this.Rates.ValueList = Descriptions<ConfigBaudrate>(EnumDescriptor.Description);
            this.Cancel();
        }

        /// <summary>
        /// Takes the values of Configuration again.
        /// </summary>
        internal void Cancel()
        {
            this.ConnectionTypes.Value = EnumDescriptor.Description(Configuration.ConnectionType);
            this.ScanningModes.Value = EnumDescriptor.Description(Configuration.ScanningMode);
            this.Rates.Value = EnumDescriptor.Description(Configuration.Rate);
            this.PrimaryAddress = Configuration.PrimaryAddress;
            this.SecondaryAddress = Configuration.SecondaryAddress;
            this.ScanAllPorts = Configuration.ScanAllPorts;
            this.ScanFromPort = Configuration.ScanFromPort;
            this.ScanToPort = Configuration.ScanToPort;
            // The address and port properties raise no notification when set. An empty name tells
            // the view to refresh all its bindings at once.
            this.OnPropertyChanged(string.Empty);
        }

        internal bool IsDefaultConfiguration()
        {
            // Each enum is parsed with the same first argument that SaveInConfiguration uses, so
            // this returns true right after a save.
            return Configuration.ConnectionType == this.Connection
                && Configuration.ScanningMode == EnumDescriptor.Parser(ConfigScanningMode.PrimaryAddress, this.ScanningModes.Value)
                && Configuration.Rate == EnumDescriptor.Parser(ConfigBaudrate.Default, this.Rates.Value)
                && Configuration.PrimaryAddress == this.PrimaryAddress
                && Configuration.SecondaryAddress == this.SecondaryAddress
                && Configuration.ScanAllPorts == this.ScanAllPorts
                && Configuration.ScanFromPort == this.ScanFromPort
                && Configuration.ScanToPort == this.ScanToPort;
        }

        /// <summary>
        /// Raises no PropertyChanged. The values shown already match what is written.
        /// </summary>
        internal void SaveInConfiguration()
        {
            Configuration.ConnectionType = this.Connection;
            Configuration.ScanningMode = EnumDescriptor.Parser(ConfigScanningMode.PrimaryAddress, this.ScanningModes.Value);
            Configuration.Rate = EnumDescriptor.Parser(ConfigBaudrate.Default, this.Rates.Value);
            Configuration.PrimaryAddress = this.PrimaryAddress;
            Configuration.SecondaryAddress = this.SecondaryAddress;
            Configuration.ScanAllPorts = this.ScanAllPorts;
            Configuration.ScanFromPort = this.ScanFromPort;
            Configuration.ScanToPort = this.ScanToPort;
        }

        /// <summary>
        /// A head put on one meter (optical or inductive) reaches that meter only: point to point.
        /// </summary>
        internal void UpdateConnector(ConfigConnectorType connector)
        {
            // A repeater can reach several meters, so the connection type is left as it is.
            if (connector == ConfigConnectorType.Repeater || connector == ConfigConnectorType.RepeaterUSB)
            {
                return;
            }
            // Setting Value runs the element's validation rule, if any, and notifies the view.
            this.ConnectionTypes.Value = EnumDescriptor.Description(ConfigConnectionType.PointToPoint);
        }

        private static IEnumerable<string> Descriptions<T>(Func<T, string> description)
        {
            // Values whose description is null or empty are left out, and a description shared by
            // two values appears once. ToList builds the list once, so it is not enumerated again
            // for each binding.
            return Enum.GetValues(typeof(T)).Cast<T>().Select(description).Where(text => !string.IsNullOrEmpty(text)).Distinct().ToList();
        }

        private void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
