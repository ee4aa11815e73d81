/*
 * Holds the connection-method settings being edited (COM port, connector type, buffered flag and
 * two timeouts), loads them from Configuration, compares them with it and writes them back.
 * Initialize fills the port and connector lists, copies the stored values through Cancel and tests
 * the port once. Only after that does it subscribe to port changes, so each later non-empty port
 * choice runs a serial test. The test result sets TestIsNotOk, which drives ErrorVisibility and
 * whether the Test command is enabled. A static map shared by all instances records COM names that
 * FilterComName shortened, so FilterComNameBack can return the full name.
 */
namespace Galrivan.RWCybleTool.Desktop.ViewModel.Connect
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;

    using Galrivan.Mcn.Utils;
    using Galrivan.Mcn.Utils.Wpf;
    using Galrivan.Mcn.Utils.Wpf.Commands;
    using Galrivan.RWCybleTool.Desktop.Helpers;
    using Galrivan.RWCybleTool.Desktop.Model;
    using Galrivan.RWCybleTool.Desktop.Resources;
    using Galrivan.RWCybleTool.Utils;
    using Galrivan.RWCybleTool.Utils.Alarm;
    using Galrivan.RWCybleTool.Utils.Connection;

    public class MethodDataContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Passed to SerialPortTest as its second argument for every port test.
        /// </summary>
        private const int DelayTestPort = 500;

        /// <summary>
        /// Maps each shortened COM name to the name it came from. Only the list overload of
        /// FilterComName fills it, and that overload clears it on every call.
        /// </summary>
        private static Dictionary<string, string> dicComNames = new Dictionary<string, string>();

        public event EventHandler<EventArgs> ConnectorTypeChanged;
        public UICommand TestPortCmd { get; set; }

        public MethodDataContext()
        {
            this.ComPorts = new ViewElement<string>();
            this.ConnectorTypes = new ViewElement<string>();
            // Any property change on the connector element raises ConnectorTypeChanged, not only a
            // change of its Value.
            this.ConnectorTypes.PropertyChanged += this.ConnectorTypesOnPropertyChanged;
            // Runs the port test through ConnectDataContext.Execute under the Test label. It is
            // enabled only while CanTest holds.
            this.TestPortCmd = new UICommand(_ => ConnectDataContext.Execute(ResxStrings.Test, this.TestPortCommand), _ => this.CanTest());
        }

        private void ConnectorTypesOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (ConnectorTypeChanged != null)
            {
                ConnectorTypeChanged(this, new EventArgs());
            }
        }

        public ViewElement<string> ComPorts { get; set; }

        public ViewElement<string> ConnectorTypes { get; set; }

        public bool TestIsNotOk { get; protected set; }

        public bool IsBuffered { get; set; }

        public int TimeoutResponse { get; set; }
        public int TimeoutReadFrame { get; set; }

        public Visibility IsBufferedVisibility
        {
            get
            {
                return this.IsBuffered ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ErrorVisibility
        {
            get
            {
                return this.TestIsNotOk ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        internal bool CanUndo
        {
            get
            {
                // True when any edited value differs from Configuration. The timeouts count only
                // while buffering is on: with IsBuffered false on both sides and TimeoutResponse
                // 100 against a stored 200, the result is still false.
                return
                    this.ComPorts.Value != Configuration.ComPorts
                    || this.ConnectorTypes.Value != EnumDescriptor.Description(Configuration.ConnectorType)
                    || this.IsBuffered != Configuration.IsBuffered
                    || (this.IsBuffered 
                      && (this.TimeoutResponse != Configuration.TimeoutResponse || this.TimeoutReadFrame != Configuration.TimeoutReadFrame));
            }
        }

        public string IsBufferedLabel
        {
            get
            {
                // Unbuffered mode yields an empty label, so no timeout text is shown.
                if (!this.IsBuffered) return string.Empty;

                return string.Format(ResxStrings.IsBufferedLabel, 
                                        ResxStrings.IsBuffered,
                                        ResxStrings.TimeoutResponse, this.TimeoutResponse, ResxStrings.Milliseconds,
                                        ResxStrings.TimeoutReadFrame, this.TimeoutReadFrame, Galrivan.RWCybleTool.Desktop.Resources.ResxStrings.Milliseconds);

            }
        }

        internal void Initialize()
        {
            this.ComPorts.ValueList = GetComPortList();
            this.ConnectorTypes.ValueList = GetConnectorTypesList();
            // Loads the stored values before the ComPorts handler is attached, so setting the port
            // here does not start a test. The explicit PortIsOk call then runs the single initial
            // test.
            this.Cancel();
            this.PortIsOk(false);
            this.ComPorts.PropertyChanged += this.ComPortsPropertyChanged;
        }

        internal void Cancel()
        {
            // The stored port is kept only if it is in the freshly read list. Otherwise the value
            // becomes empty, which also disables the Test command.
            this.ComPorts.Value = this.ComPorts.ValueList.Contains(Configuration.ComPorts) ? Configuration.ComPorts : string.Empty;
            this.ConnectorTypes.Value = EnumDescriptor.Description(Configuration.ConnectorType);
            this.TimeoutResponse = Configuration.TimeoutResponse;
            this.TimeoutReadFrame = Configuration.TimeoutReadFrame;
            this.IsBuffered = Configuration.IsBuffered;
        }

        internal bool IsDefaultConfiguration()
        {
            return
                string.CompareOrdinal(Configuration.ComPorts, this.ComPorts.Value) == 0
                && Configuration.ConnectorType == EnumDescriptor.Parser(ConfigConnectorType.RepeaterUSB, this.ConnectorTypes.Value)
                && Configuration.IsBuffered == this.IsBuffered 
                && ((!this.IsBuffered) || (Configuration.TimeoutResponse == this.TimeoutResponse && Configuration.TimeoutReadFrame == this.TimeoutReadFrame));
        }

        internal void SaveInConfiguration()
        {
            Configuration.ComPorts = this.ComPorts.Value;
            // The timeouts are written even when buffering is off.
            Configuration.ConnectorType = EnumDescriptor.Parser(ConfigConnectorType.RepeaterUSB, this.ConnectorTypes.Value);
            Configuration.IsBuffered = this.IsBuffered;
            Configuration.TimeoutResponse = this.TimeoutResponse;
            Configuration.TimeoutReadFrame = this.TimeoutReadFrame;
        }

        internal void SetComPorts()
        {
            // Rereads the system port names. The selected Value is not touched.
            this.ComPorts.ValueList = GetComPortList();
        }

        /// <summary>
        /// The port counts as OK when the serial test passes, or when a current MIU exists and the
        /// selected port equals the stored one. For example, if the test fails with stored "COM3"
        /// and a current MIU, choosing "COM3" is OK but "COM4" is not.
        /// </summary>
        internal void PortIsOk(bool canDisplayMessage, bool canInitialize = false)
        {
            Log(Logger.Level.Info, string.Format("PortIsOk, change ComPorts : {0}", ComPorts.Value));
            var serialPortTest = new SerialPortTest(this.ComPorts.Value, DelayTestPort);
            Cursor lastCursor = null;
            // Test port and Undo run it on a pool thread: the cursor belongs to the user interface thread.
            DispatcherHelper.Dispatch(() => { lastCursor = Mouse.OverrideCursor; Mouse.OverrideCursor = Cursors.Wait; });
            this.SetTestPort(serialPortTest.Test(null) || (FrameManager.GetInstance().CurrentMiu != null
                                                  && Configuration.ComPorts != null
                                                  && this.ComPorts.Value == Configuration.ComPorts));
            // Restores the cursor saved by the first dispatch.
            DispatcherHelper.Dispatch(() => Mouse.OverrideCursor = lastCursor);
            // The view must re-read ErrorVisibility, since it is derived from the TestIsNotOk
            // value just set.
            this.OnPropertyChanged(NameOf<MethodDataContext>.Property(m => m.ErrorVisibility));
        }

        protected void SetTestPort(bool value)
        {
            this.TestIsNotOk = !value;
            // Makes WPF re-query CanExecute, so the Test command's enabled state follows the new
            // result.
            CommandManager.InvalidateRequerySuggested();
        }

        private void TestPortCommand()
        {
            this.PortIsOk(true);
        }

        protected bool CanTest()
        {
            // Retesting is offered only for a selected port whose last test failed.
            return !string.IsNullOrEmpty(this.ComPorts.Value) && this.TestIsNotOk;
        }

        private static IEnumerable<string> GetComPortList()
        {
            // Distinct drops repeated names. The sort is ordinal and ignores case, so "COM10"
            // sorts before "COM2" because '1' precedes '2'.
            List<string> coms = SerialPort.GetPortNames().Distinct().ToList();
            coms.Sort(StringComparer.OrdinalIgnoreCase);
            return coms;
        }

        internal static List<string> FilterComName(IEnumerable<string> names)
        {
            // Cleared before the null check, so a null list still empties the map.
            dicComNames.Clear();

            if (names == null)
            {
                return null;
            }

            List<string> result = names.ToList();

            for (int i = 0; i < result.Count; i++)
            {
                string currentName = result[i];

                result[i] = FilterComName(currentName);

                // A length change means the name was cut. Only cut names are recorded, keyed by
                // their short form.
                if (currentName.Length != result[i].Length)
                {
                    // keep history of transformed com names to avoid bad connection
                    dicComNames.Add(result[i], currentName);
                }
            }

            return result;
        }

        internal static string FilterComName(string name)
        {
            // Cuts the name at the first character below space or above '}', unless that character
            // is at index 0. In that case it is kept and scanning continues. For example, "COM3"
            // followed by a control character and more text becomes "COM3".
            for (int i = 0; i < name.Length; i++)
            {
                var currentChar = name[i];

                if (currentChar < ' ' || currentChar > '}')
                {
                    if (i > 0)
                    {
                        return name.Substring(0, i);
                    }
                }
            }

            return name;
        }

        internal static string FilterComNameBack(string name)
        {
            // Null, empty or whitespace names are returned unchanged.
            if (string.IsNullOrWhiteSpace(name))
            {
                return name;
            }

            if (!dicComNames.ContainsKey(name))
            {
                return name;
            }

            // Returns the original long name recorded for a shortened one.
            return dicComNames[name];
        }

        private static IEnumerable<string> GetConnectorTypesList()
        {
            // This order is the order of the connector list shown to the user.
            return new List<string>
            {
                EnumDescriptor.Description(ConfigConnectorType.Repeater), 
                EnumDescriptor.Description(ConfigConnectorType.RepeaterUSB),
                EnumDescriptor.Description(ConfigConnectorType.InductiveHead), 
                EnumDescriptor.Description(ConfigConnectorType.OpticalWithWakeUp), 
                EnumDescriptor.Description(ConfigConnectorType.Optical)
            };
        }

        private void ComPortsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var currentElement = sender as ViewElement<string>;
            // Clearing the selection or setting an empty port does not start a test.
            if (currentElement is null || string.IsNullOrEmpty(currentElement.Value))
            {
                return;
            }

            this.PortIsOk(false, true);
        }

        static void Log(Logger.Level level, string msg)
        {
            // Messages are dropped silently when no logger instance exists.
            if (Logger.Instance is null)
                return;

            Logger.Instance.Log(Logger.Module.Desktop, level, $@"{nameof(MethodDataContext)} {msg}");
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            // With no subscribers, nothing is raised.
            if (this.PropertyChanged == null)
            {
                return;
            }

            this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
