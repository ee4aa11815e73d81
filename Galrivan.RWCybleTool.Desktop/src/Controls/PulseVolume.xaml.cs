/*
 * Links a set of view parameters to a volume and pulse editor. ItemsSource supplies
 * ViewDataParameter objects, and InitParameters picks out the volume, pulse, uncorrected and
 * pulse-x10 entries by the ids that the bus-interface parameter configuration gives. Once the
 * volume and pulse parameters are attached, ParamToValue reads the pulse as an integer, converts
 * the volume text with it and publishes Volume and PulseValue through PropertyChanged to the XAML,
 * whose DataContext is the control itself. The internalUpdate flag, set by UpdateTry around each
 * publish, makes ParamToValue and the pulse selection handler ignore events raised meanwhile.
 * Presence of the pulse-x10 parameter sets IsGasCyble, which drives VisibilityGasCyble and
 * NineDigitsVisibility.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.DataParameterControls.Controls;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;

#endregion

namespace Galrivan.RWCybleTool.Desktop.Controls
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExessiveClassCoupling")]
    public partial class PulseVolume : INotifyPropertyChanged
    {
        /// <summary>
        /// Property names passed to OnPropertyChanged; they must match the public property names
        /// that bindings use.
        /// </summary>
        public const string VOLUME_NAME = "Volume";
        public const string PULSE_NAME = "PulseValue";
        public const string PARAMPULSE_NAME = "ParamPulse";
        public const string PULSEX10_NAME = "PulseX10";
        public const string UNCORRECTED_NAME = "Uncorrected";
        public const string ISVISIBLE_NAME = "IsVisible";
        public const string VISIBILITY_GAS_CYBLE_NAME = "VisibilityGasCyble";

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(PulseVolume), new UIPropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty IsGasCybleProperty =
            DependencyProperty.Register("IsGasCyble", typeof(bool), typeof(PulseVolume), new UIPropertyMetadata(false, OnIsGasCybleChanged));

        /// <summary>
        /// True only while an UpdateTry command runs; see UpdateTry for how nesting affects it.
        /// </summary>
        private bool internalUpdate;

        private ViewVolumeParameter paramVolume;
        private ViewDataParameter paramPulse;
        private ViewDataParameter paramPulseX10;
        private ViewDataParameter paramUncorrected;

        /// <summary>
        /// UpdateVolume and UpdatePulse write these fields directly instead of through the public
        /// setters, so publishing a value never feeds it back into the parameters.
        /// </summary>
        private string volume;
        private int pulse;


        public string Volume
        {
            get { return volume; }
            // Stores the value and passes it to the volume parameter's Input; it raises no
            // PropertyChanged itself.
            set { IndexVolumeChanged(value); }
        }

        public int PulseValue
        {
            get { return pulse; }
            set { IndexPulseChanged(value); }
        }

        public ViewDataParameter Uncorrected { get { return paramUncorrected; } }

        public ViewDataParameter PulseX10 { get { return paramPulseX10; } }

        public ViewDataParameter ParamPulse { get { return paramPulse; } }

        public Visibility VisibilityGasCyble
        {
            get
            {
                return IsGasCyble ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible only when the static nine-digit setting and IsGasCyble are both true; re-raised
        /// when IsGasCyble is set and when the pulse-x10 parameter changes.
        /// </summary>
        public Visibility NineDigitsVisibility
        {
            get
            {
                return ((Configuration.NineDigitsVolume && IsGasCyble)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public PulseVolume()
        {
            InitializeComponent();
            var panel = Content as Panel;

            if (panel != null)
            {
                // Bindings in the XAML content resolve against this control's own properties.
                panel.DataContext = this;
            }

            // -1 is the same value ParamToValue uses when the pulse parameter is empty.
            pulse = -1;
        }

        #region Callbacks

        private void PulseX10_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("NineDigitsVisibility");
        }

        private void UpdateVolume(string value)
        {
            volume = value;
            // Runs under UpdateTry so that handlers reacting to the Volume notification see
            // internalUpdate as true.
            UpdateTry(OnPropertyChanged, VOLUME_NAME, "UpdateVolume");
        }

        private void UpdatePulse(int value)
        {
            pulse = value;
            UpdateTry(OnPropertyChanged, PULSE_NAME, "UpdatePulse");
        }

        private void IndexVolumeChanged(string value)
        {
            volume = value;
            paramVolume.Input(value);
        }

        private void IndexPulseChanged(int value)
        {
        }

        private void ParamPulseChanged()
        {
            try
            {
                if (string.IsNullOrEmpty(paramPulse.Current))
                {
                    return;
                }

                var valuePulse = Int32.Parse(paramPulse.Current);
                UpdatePulse(valuePulse);
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, string.Format("OutPulseChanged exception [{0}]", e.Message));
                throw;
            }
        }

        private void ParamToValue()
        {
            // Skipped while a publish is in progress, and until both the volume and pulse
            // parameters are attached; InitParameters attaches volume before pulse, so the first
            // full run comes from InitParamPulse.
            if (internalUpdate)
            {
                return;
            }

            if (paramVolume == null || paramPulse == null)
            {
                return;
            }

            try
            {
                string pulseString = paramPulse.Current;

                // Int32.Parse throws on non-numeric text; the catch below logs it and rethrows.
                var valuePulse = string.IsNullOrEmpty(pulseString) ? -1 : Int32.Parse(pulseString);
                UpdatePulse(valuePulse);

                string volString = paramVolume.Current;
                // Uses the pulse just stored by UpdatePulse, which is why the pulse is read first;
                // an empty pulse parameter converts the volume with pulse -1.
                var volumeValue = ManagerFactory.VolumeConverter().Convert(volString, pulse);
                UpdateVolume(volumeValue);
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, string.Format("ParamToValue Exception {0}", e.Message));
                throw;
            }
        }

        #endregion

        private void PulseSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes raised during the control's own publishes.
            if (internalUpdate)
            {
                return;
            }

            var cb = sender as PulseWeightBox;

            if (cb == null)
            {
                return;
            }

            // The selected index is taken as the pulse value; WPF selectors report -1 when nothing
            // is selected.
            pulse = cb.SelectedIndex;
            // Reassigns the same field and raises PulseValue with internalUpdate true.
            UpdateTry(UpdatePulse, pulse, "PulseSelectionChanged");
        }

        #region Dependency Properties

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var mc = o as PulseVolume;

            if (mc != null)
            {
                mc.ItemsSourceChanged();
            }
        }

        private bool ItemsSourceChanged()
        {
            var list = ItemsSource as System.Collections.Specialized.INotifyCollectionChanged;

            if (list != null)
            {
                // Later additions to the collection are picked up through CollectionChanged.
                list.CollectionChanged += CollectionChanged;
            }

            // The static callback discards this result.
            return InitParameters();
        }

        private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Runs the full lookup again only while no pulse-x10 parameter has been found.
            if (paramPulseX10 == null)
            {
                InitParameters();
            }

            var perso = ManagerFactory.ParametersConfig(ProductType.M_BUSINTERFACE);
            var iParams = ItemsSource as IEnumerable<ViewDataParameter>;

            if (iParams == null)
            {
                return;
            }

            var param = from p in iParams where p.Id == perso.ToInt(ParamReference.PARAM_PULSEX10) select p;
            // InitParameters can only set IsGasCyble to true, whereas this recomputes it, so
            // removing the pulse-x10 parameter sets it back to false.
            IsGasCyble = param.Any();
        }

        private bool InitParameters()
        {
            var perso = ManagerFactory.ParametersConfig(ProductType.M_BUSINTERFACE);
            var iParams = ItemsSource as IEnumerable<ViewDataParameter>;

            if (iParams == null)
            {
                // Logs and returns false when ItemsSource is not a sequence of ViewDataParameter;
                // nothing is attached.
                return Error("data type");
            }

            // Each id lookup uses the first matching parameter; later duplicates are ignored, and
            // a missing id leaves the current field as it is.
            var param = from p in iParams where p.Id == perso.ToInt(ParamReference.PARAM_VOLUME) select p;
            if (param.Any())
            {
                InitParamVolume(param.ElementAt(0));
            }

            param = from p in iParams where p.Id == perso.ToInt(ParamReference.PARAM_PULSE) select p;
            if (param.Any())
            {
                InitParamPulse(param.ElementAt(0));
            }

            param = from p in iParams where p.Id == perso.ToInt(ParamReference.PARAM_UNCORRECTED) select p;
            if (param.Any())
            {
                InitParamUncorrected(param.ElementAt(0));
            }

            param = from p in iParams where p.Id == perso.ToInt(ParamReference.PARAM_PULSEX10) select p;
            if (param.Any())
            {
                InitParamPulseX10(param.ElementAt(0));
                IsGasCyble = true;
            }

            return true;
        }

        private void PulsePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Every value the volume parameter reports is published as Volume unchanged, regardless of
        /// the update flag.
        /// </summary>
        private void Listener(string value, bool update)
        {
            UpdateVolume(value);
        }

        private void InitParamVolume(ViewDataParameter elem)
        {
            // Re-attaching the same parameter does nothing, so the listener is not added twice.
            if (elem == paramVolume)
            {
                return;
            }

            if (paramVolume != null)
            {
                paramVolume.RemoveListener(Listener);
            }

            // A parameter that is not a ViewVolumeParameter leaves paramVolume null, and
            // ParamToValue then does nothing.
            paramVolume = elem as ViewVolumeParameter;

            if (paramVolume != null)
            {
                paramVolume.AddListener(Listener);
            }

            ParamToValue();
        }

        private void InitParamPulse(ViewDataParameter elem)
        {
            if (elem == paramPulse)
            {
                return;
            }

            // Moves the PropertyChanged subscription from the old pulse parameter to the new one.
            if (paramPulse != null)
            {
                paramPulse.PropertyChanged -= PulsePropertyChanged;
            }

            paramPulse = elem;
            paramPulse.PropertyChanged += PulsePropertyChanged;
            // Lets XAML bound to ParamPulse pick up the new parameter before the values are
            // recomputed.
            OnPropertyChanged(PARAMPULSE_NAME);
            ParamToValue();
        }

        private void InitParamUncorrected(ViewDataParameter elem)
        {
            if (elem == paramUncorrected)
            {
                return;
            }

            paramUncorrected = elem;
            // Only exposed for binding; no values are derived from it.
            OnPropertyChanged(UNCORRECTED_NAME);
        }

        private void InitParamPulseX10(ViewDataParameter elem)
        {
            if (elem == paramPulseX10)
            {
                return;
            }

            paramPulseX10 = elem;
            // Any property change on the pulse-x10 parameter re-raises NineDigitsVisibility.
            PulseX10.PropertyChanged += PulseX10_PropertyChanged;

            OnPropertyChanged(PULSEX10_NAME);
        }

        public bool IsGasCyble
        {
            get { return (bool)GetValue(IsGasCybleProperty); }
            set
            {
                // A binding or style sets the dependency property without passing through this
                // setter; only an assignment through it also raises NineDigitsVisibility, while
                // OnIsGasCybleChanged raises VisibilityGasCyble on any actual change.
                SetValue(IsGasCybleProperty, value);
                OnPropertyChanged("NineDigitsVisibility");
            }
        }

        private static void OnIsGasCybleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var mc = o as PulseVolume;

            if (mc != null)
            {
                mc.OnIsGasCybleChanged();
            }
        }

        private void OnIsGasCybleChanged()
        {
            OnPropertyChanged(VISIBILITY_GAS_CYBLE_NAME);
        }

        #endregion

        #region PropertyChanged

        protected delegate bool Cmd();
        /// <summary>
        /// Lets OnPropertyChanged and UpdatePulse be passed to UpdateTry together with their
        /// argument.
        /// </summary>
        protected delegate void Cmd<in TCmd>(TCmd arg);

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Throw Again")]
        protected void UpdateTry<TCmd>(Cmd<TCmd> cmd, TCmd arg, string name)
        {
            try
            {
                // Exceptions are logged with the given name and rethrown. The finally block sets
                // the flag to false instead of restoring its earlier value, so once a nested call
                // returns, the flag is false for the rest of the outer call.
                internalUpdate = true;
                cmd.Invoke(arg);
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, string.Format("{0} exception {1}", name, e.Message));
                throw;
            }
            finally
            {
                internalUpdate = false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Throw Again")]
        protected void UpdateTry(Cmd cmd, string name)
        {
            try
            {
                internalUpdate = true;
                cmd.Invoke();
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, string.Format("{0} exception {1}", name, e.Message));
                throw;
            }
            finally
            {
                internalUpdate = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        private static float FloatConverter(string value)
        {
            try
            {
                return string.IsNullOrEmpty(value) ? 0f : float.Parse(value);
            }
            catch (Exception)
            {
                Error(string.Format("FloatConverter can't convert [{0}]", value));
            }

            return 0f;
        }

        /// <summary>
        /// Logs the message and returns false so callers can return its result directly.
        /// </summary>
        private static bool Error(string msg)
        {
            Log(Logger.Level.Error, " Error " + msg);
            return false;
        }

        private static void Log(Logger.Level level, string msg)
        {
            // Every entry is logged under the RwCyble module with a "PulseVolume - " prefix.
            Logger.Instance.Log(Logger.Module.RwCyble, level, "PulseVolume - " + msg);
        }
    }
}
