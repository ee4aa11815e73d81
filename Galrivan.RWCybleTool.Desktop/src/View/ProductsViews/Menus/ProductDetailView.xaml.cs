/*
 * Shows the detail page for the selected product as a set of radio-button tabs, each backed by one
 * pre-built child view that is swapped into MainGrid. Selection arrives as EventSelectedMiu events
 * from the FrameManager listener, or through SelectedMiu, and is marshalled to the UI thread
 * before UpdateSelected loads the product from CybleManager. UpdateSelected then recomputes the
 * title, the alarm indicators and every tab's visibility and enabled flags, and raises
 * PropertyChanged for each so bindings refresh. ShowUserControls keeps State, the displayed view
 * and the radio buttons in step, and most tabs load their details on a background task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Galrivan.Mcn.Utils;
using Galrivan.RWCybleTool.Desktop.Alarms;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.MBusWiredManager;
using Galrivan.RWCybleTool.MBusWiredManager.Products.Helpers;
using Galrivan.RWCybleTool.MBusWiredManager.Products.Intelis;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Product.Display;
using Galrivan.RWCybleTool.Utils.Product.Intelis;
using ViewProductsView = Galrivan.RWCybleTool.Desktop.View.ProductsViews;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Menus
{
    /// <summary>
    /// Interaction logic for ProductDetailView.xaml
    /// </summary>
    public partial class ProductDetailView : INotifyPropertyChanged, IVerifyingView
    {
        #region Private Fields

        /// <summary>
        /// One value per tab; ShowUserControls maps each value to exactly one of the child view
        /// fields below.
        /// </summary>
        private enum States
        {
            DataState,
            InfosState,
            AlarmsState,
            FdrState,
            ConfigurationState,
            FramesState,
            DisplayState,
            AdvancedState,
            RecalibrationState
        }

        #region UI Elements

        private readonly ProductDataView dataView;

        private readonly ProductInfosView infosView;

        private readonly ProductAlarmsView alarmsView;

        private readonly ProductFdrView fdrView;

        private readonly ProductConfigurationView configurationView;

        private readonly ProductFramesView framesView;

        private readonly ProductDisplayView displayView;

        private readonly ProductAdvancedView advancedView;

        private readonly ProductRecalibrationView recalibrationView;

        /// <summary>
        /// The child view now placed in MainGrid; it is null until the first ShowUserControls call
        /// replaces it.
        /// </summary>
        private UserControl currentView;

        #endregion

        /// <summary>
        /// Set only for non-Intelis products that report at least one alarm; Intelis alarms are
        /// shown through ListAlarms instead.
        /// </summary>
        private bool hasAlarm;
        /// <summary>
        /// The alarm types that may appear as icons for an Intelis product; any other alarm it
        /// reports is not shown.
        /// </summary>
        private readonly List<EAlarmType> listAllAlarms;

        #endregion

        #region Public properties

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ExecuteMethod;
        /// <summary>
        /// The product whose details are displayed, or null when nothing is selected.
        /// </summary>
        public ICyble Cyble { get; private set; }

        private States State { get; set; }

        /// <summary>
        /// Derived from hasAlarm, so callers must raise PropertyChanged for HasAlarm after changing
        /// the field, as ShowAlarms does.
        /// </summary>
        public Visibility HasAlarm
        {
            get
            {
                return !hasAlarm ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// ShowAlarms replaces this list with a new instance on each refresh rather than editing
        /// it, then raises PropertyChanged so bindings pick it up.
        /// </summary>
        public IList<Alarm> ListAlarms { get; private set; }

        public Visibility DataVisibility { get; private set; }
        public Visibility AlarmsVisibility { get; private set; }
        public bool FdrIsEnabled { get; private set; }
        public Visibility FdrVisibility { get; private set; }
        public Visibility ConfigurationVisibility { get; private set; }

        public bool FramesIsEnabled { get; private set; }
        
        public Visibility FramesVisibility { get; private set; }
        
        public bool DisplayIsEnabled { get; private set; }

        public Visibility DisplayVisibility { get; private set; }

        public Visibility AdvancedVisibility { get; private set; }
        public bool AdvancedIsEnabled { get; private set; }

        public Visibility RecalibrationVisibility { get; private set; }

        public bool ConfigurationIsEnabled { get; private set; }

        public string Title { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The child views are created once here and reused; switching tabs only moves them in and
        /// out of MainGrid.
        /// </summary>
        public ProductDetailView()
        {
            InitializeComponent();
            dataView = new ProductDataView();
            infosView = new ProductInfosView();
            alarmsView = new ProductAlarmsView();
            fdrView = new ProductFdrView();
            framesView = new ProductFramesView();
            displayView = new ProductDisplayView();
            configurationView = new ProductConfigurationView();
            advancedView = new ProductAdvancedView();
            recalibrationView = new ProductRecalibrationView();
            // Viewer receives every frame, including frames for other products, and filters them
            // itself.
            FrameManager.GetInstance().AddListener(Viewer);

            // State is set to something other than DataState first, because ShowUserControls
            // returns early when the requested state equals the current one and the Data tab would
            // then never be shown.
            State = States.AlarmsState;
            dataButton.IsChecked = true;
            ShowUserControls(States.DataState);

            // Configuration is available in every user mode except Literal, and Advanced only with
            // an expert license; both are read once at construction and are not re-evaluated
            // later.
            ConfigurationIsEnabled = ManagerFactory.License().UserMode != UserModes.Literal;
            AdvancedIsEnabled = ManagerFactory.License().IsExpert;

            // Raised explicitly because these properties have private setters that do not notify
            // on their own.
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.ConfigurationIsEnabled));
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.AdvancedIsEnabled));
            // Received reacts to product selection events, which may arrive off the UI thread.
            FrameManager.GetInstance().AddListener(Received);
            try
            {
                ListAlarms = new List<Alarm>();
                listAllAlarms = new List<EAlarmType>
                                    {
                                        EAlarmType.ApplicationAlarm,
                                        EAlarmType.AlarmRealTimeRemoval,
                                        EAlarmType.AlarmLeakage,
                                        EAlarmType.PermanentLeakAlarm,
                                        EAlarmType.AlarmBattery,
                                        EAlarmType.EConsoLowFlowAlarm,
                                    };
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(Logger.Module.Comm, Logger.Level.Error, "ProductDetailView.ctor Exception " + ex.Message);
                Logger.Instance.Log(Logger.Module.Comm, Logger.Level.Error, "ProductDetailView.ctor Trace " + ex.StackTrace);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// show is true only when a product is displayed and the frame's MiuId matches its Id
        /// exactly, using a case-sensitive ordinal comparison.
        /// </summary>
        private void Viewer(IFrame frame)
        {
            var show = Cyble != null && string.CompareOrdinal(Cyble.Id, frame.MiuId) == 0;

            // Mise à jour du label
            if (State == States.ConfigurationState || !show)
            {
                // A MiuSelection frame refreshes the title and alarms only while the Configuration
                // tab is open or when the frame concerns another product.
                if (frame.Frame == Galrivan.RWCybleTool.Utils.Frames.FrameManager.Frame.MiuSelection)
                    UpdateLabel(frame.MiuId);
            }
            // Intelis products are excluded from the configuration-change check below.
            if (Cyble == null || Cyble.ProductType == ProductType.Intelis)
                return;
            // ConfigurationChanged is read as text; a missing value counts as "False", so the tab
            // stays put.
            var configState = Cyble.GetDataValue(CybleProperty.ConfigurationChanged);
            if (State == States.ConfigurationState)
            {
                // After a configuration change is reported while the Configuration tab is open,
                // the view is forced back to Infos, dispatching to the UI thread when called from
                // elsewhere.
                if (bool.Parse(configState != null ? configState.ToString() : bool.FalseString))
                {
                    if (Dispatcher.CheckAccess())
                        ShowUserControls(States.InfosState, true);
                    else
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ShowUserControls(States.InfosState, true)));
                }
            }
        }

        /// <summary>
        /// Listener callbacks can come from a non-UI thread, so handling is marshalled through the
        /// Dispatcher, synchronously with Invoke.
        /// </summary>
        private void Received(EventArgs evt)
        {
            if (Dispatcher.CheckAccess())
                ReceivedThread(evt);
            else
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ReceivedThread(evt)));
        }

        private void ReceivedThread(EventArgs evt)
        {
            // Every event type other than EventSelectedMiu is ignored.
            var selected = evt as EventSelectedMiu;
            if (selected == null)
                return;
            SelectedMiu(selected.Id);
        }

        internal void InitializeProductsView(MainProductsView view)
        {
            // Permet de gérer la visibilite du bouton "Autres Produits"
            view.PropertyChanged += ChangeProperties;
        }

        /// <summary>
        /// Only MultiCyble changes matter: the back-to-list button is visible only while the main
        /// view reports several products.
        /// </summary>
        protected void ChangeProperties(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != Galrivan.Mcn.Utils.NameOf<MainProductsView>.Property(model => model.MultiCyble))
                return;
            var view = sender as MainProductsView;
            if (view == null)
                return;
            BackButton.Visibility = view.MultiCyble ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Can be called from any thread; UpdateSelected always runs on the UI thread.
        /// </summary>
        internal void SelectedMiu(string miu)
        {
            if (Dispatcher.CheckAccess())
                UpdateSelected(miu);
            else
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => UpdateSelected(miu)));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gestion des alarmes MBus
        /// </summary>
        private void ShowAlarms()
        {
            // Errors are logged and swallowed, so a failure leaves the alarm properties in
            // whatever partial state they reached.
            try
            {
                ListAlarms = new List<Alarm>();
                hasAlarm = false;
                // With no product, both indicators are cleared and notified so any stale icons
                // disappear.
                if (Cyble == null)
                {
                    FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.HasAlarm));
                    FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.ListAlarms));
                    return;
                }
                if (Cyble.ProductType == ProductType.Intelis)
                {
                    // Intersect keeps only types in listAllAlarms and removes duplicates, so a
                    // product reporting AlarmBattery twice plus an unlisted alarm produces a
                    // single battery icon.
                    var selectedAlarms = Cyble.Alarms.Intersect(listAllAlarms).ToList();
                    foreach (var eAlarmType in selectedAlarms)
                    {
                        // The real-time removal (tamper) icon is skipped unless
                        // IntelisTamperAlarmFix allows tamper alarms for this product.
                        if (!IntelisTamperAlarmFix.ShowTamperAlarms(Cyble) && eAlarmType == EAlarmType.AlarmRealTimeRemoval)
                            continue;
                        ListAlarms.Add(new Alarm(EAlarm.ToIcon(eAlarmType)));
                    }
                }
                else
                    hasAlarm = Cyble.Alarms.Any();

                FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.HasAlarm));
                FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.ListAlarms));
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(Logger.Module.Comm, Logger.Level.Error, "ProductDetailView.MBusAlarms Exception " + ex.Message);
                Logger.Instance.Log(Logger.Module.Comm, Logger.Level.Error, "ProductDetailView.MBusAlarms Trace " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Mise à jour du displayer sur les informations du cyble affichée
        /// </summary>
        private void UpdateLabel(string miu = null)
        {
            // Nothing is refreshed when no product is displayed, even if miu is supplied.
            if (Cyble == null)
                return;

            // A non-empty miu replaces the displayed product with the one CybleManager returns for
            // that Id before the title is rebuilt.
            if (!string.IsNullOrEmpty(miu))
                Cyble = CybleManager.GetCyble(miu);

            // The title joins four space-separated parts: product type with norm, Id, manufacturer
            // and the MBus device name for the address's Device value.
            Title = string.Format("{0} {1} {2} {3}", ProductHelper.ToString(Cyble.ProductType, Cyble.Norm), Cyble.Id, Cyble.Manufacturer, MBusHeader.DeviceName(Cyble.MiuAddress.Device));
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.Title));
            ShowAlarms();
        }

        /// <summary>
        /// Mise à jour du cyble affichée
        /// </summary>
        private void UpdateSelected(string miu)
        {
            // An empty or null miu clears the selection; ShowAlarms then runs before the null
            // check so the indicators are emptied as well.
            Cyble = string.IsNullOrEmpty(miu) ? null : CybleManager.GetCyble(miu);
            ShowAlarms();
            if (Cyble == null)
                return;
            // UpdateLabel is given null so it keeps the product just loaded instead of looking it
            // up again.
            UpdateLabel(null);
            SetDataVisibility();
            SetConfigurationVisibility();
            SetAlarmsVisibility();
            SetFdrIsEnabled();
            SetFdrVisibility();
            SetAdvancedVisibility();
            SetRecalibrationVisibility();
            SetFramesVisibility();
            SetDisplayVisibility();
            // Centralino and Coria open on Infos because their Data tab is collapsed; others open
            // on Data. The change is forced so the open tab reloads for the new product even when
            // its state has not changed.
            ShowUserControls(Cyble.ProductType == ProductType.Centralino || Cyble.ProductType == ProductType.Coria ? States.InfosState : States.DataState, true);
        }

        private Visibility Show(ViewEnum view)
        {
            // A view is hidden when the product has no profile or its profile does not list that
            // view.
            return Cyble.ProductProfile == null || !Cyble.ProductProfile.ShowView(view) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SetDisplayVisibility()
        {
            // Display is always enabled; whether it appears depends on CanManageIntelisMBus for
            // the current product.
            DisplayIsEnabled = true;
            DisplayVisibility = CybleMappingHelper.CanManageIntelisMBus(Cyble) ? Visibility.Visible : Visibility.Collapsed;
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.DisplayIsEnabled));
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.DisplayVisibility));
        }

        private void SetFramesVisibility()
        {
            // The Frames tab is enabled only with an expert license and shown only if the product
            // profile allows ViewEnum.Frames.
            FramesIsEnabled = ManagerFactory.License().IsExpert;
            FramesVisibility = Show(ViewEnum.Frames);
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.FramesIsEnabled));
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.FramesVisibility));
        }

        private void SetRecalibrationVisibility()
        {
            // Recalibration needs both an Intelis product and the Expert user mode; IsExpert on
            // the license is not consulted here.
            RecalibrationVisibility = IntelisHelper.IsIntelis(Cyble) && ManagerFactory.License().UserMode == UserModes.Expert ? Visibility.Visible : Visibility.Collapsed;
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.RecalibrationVisibility));
        }

        private void SetAdvancedVisibility()
        {
            AdvancedVisibility = Show(ViewEnum.Advanced);
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.AdvancedVisibility));
        }

        private void SetFdrVisibility()
        {
            // FDR is hidden for Coria, Centralino and Intelis; SetFdrIsEnabled separately disables
            // it for norms other than EN 13757-3.
            FdrVisibility = Cyble.ProductType == ProductType.Coria || Cyble.ProductType == ProductType.Centralino || Cyble.ProductType == ProductType.Intelis ? Visibility.Collapsed : Visibility.Visible;
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.FdrVisibility));
        }

        private void SetDataVisibility()
        {
            // Data is hidden for Centralino and Coria, which is why UpdateSelected opens them on
            // the Infos tab.
            DataVisibility = Cyble.ProductType == ProductType.Centralino || Cyble.ProductType == ProductType.Coria ? Visibility.Collapsed : Visibility.Visible;
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.DataVisibility));
        }

        private void SetConfigurationVisibility()
        {
            var productType = Cyble.ProductType;
            // Configuration is hidden only for Centralino.
            ConfigurationVisibility = productType == ProductType.Centralino ? Visibility.Collapsed : Visibility.Visible;
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.ConfigurationVisibility));
        }

        private void SetAlarmsVisibility()
        {
            // The Alarms tab is hidden for Coria, Centralino and Intelis.
            AlarmsVisibility = Cyble.ProductType == ProductType.Coria || Cyble.ProductType == ProductType.Centralino || Cyble.ProductType == ProductType.Intelis ? Visibility.Collapsed : Visibility.Visible;
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.AlarmsVisibility));
        }

        private void SetFdrIsEnabled()
        {
            FdrIsEnabled = Cyble.Norm == Galrivan.RWCybleTool.Utils.Frames.FrameManager.Norm.En13757_3;
            FirePropertyChanged(NameOf<ProductDetailView>.Property(model => model.FdrIsEnabled));
        }

        #endregion

        #region Private Methods

        #region Events

        /// <summary>
        /// Tells the owner to leave this page; nothing happens when no handler is attached.
        /// </summary>
        protected virtual void OnExecuteMethod()
        {
            if (ExecuteMethod != null)
                ExecuteMethod(this, EventArgs.Empty);
        }

        private void BackProductsListClick(object sender, RoutedEventArgs e)
        {
            // Leaving is refused when CanQuitView returns false, so ExecuteMethod is not raised.
            if (!CanQuitView())
                return;
            OnExecuteMethod();
        }

        private void RadioButtonChecked(object sender, RoutedEventArgs e)
        {
            // The first checked button in this fixed order wins; a null IsChecked counts as
            // unchecked, and when none is checked the Data tab is used.
            var state = States.DataState;
            if (infosButton.IsChecked != null && infosButton.IsChecked.Value)
                state = States.InfosState;
            else if (alarmsButton.IsChecked != null && alarmsButton.IsChecked.Value)
                state = States.AlarmsState;
            else if (fdrButton.IsChecked != null && fdrButton.IsChecked.Value)
                state = States.FdrState;
            else if (configurationButton.IsChecked != null && configurationButton.IsChecked.Value)
                state = States.ConfigurationState;
            else if (framesButton.IsChecked != null && framesButton.IsChecked.Value)
                state = States.FramesState;
            else if (displayButton.IsChecked != null && displayButton.IsChecked.Value)
                state = States.DisplayState;
            else if (advancedButton.IsChecked != null && advancedButton.IsChecked.Value)
                state = States.AdvancedState;
            else if (recalibrationButton.IsChecked != null && recalibrationButton.IsChecked.Value)
                state = States.RecalibrationState;

            ShowUserControls(state);
        }

        private void ShowUserControls(States newState, bool forceChange = false)
        {
            // Reselecting the current tab does nothing unless forceChange is set, as
            // UpdateSelected and Viewer do to reload the same tab.
            if (newState == State && !forceChange)
                return;
            // Entering the Configuration tab registers the displayed product with
            // OperatingCybleManager; CanQuitView later asks the same manager before leaving.
            if (newState == States.ConfigurationState)
                OperatingCybleManager.GetInstance().Add(Cyble);
            State = newState;

            // Defaults to the data view, so a state without a case still shows something.
            UserControl newView = dataView;
            switch (State)
            {
                case States.DataState:
                    newView = dataView;
                    break;
                case States.InfosState:
                    newView = infosView;
                    break;
                case States.AlarmsState:
                    newView = alarmsView;
                    break;
                case States.FdrState:
                    newView = fdrView;
                    break;
                case States.ConfigurationState:
                    newView = configurationView;
                    break;
                case States.FramesState:
                    newView = framesView;
                    break;
                case States.DisplayState:
                    newView = displayView;
                    break;
                case States.AdvancedState:
                    newView = advancedView;
                    break;
                case States.RecalibrationState:
                    newView = recalibrationView;
                    break;
            }

            // Est-ce qu'on change la vue?
            if (currentView == null || !Equals(currentView, newView))
            {
                // Arrête la vue courante
                var currentDetailView = currentView as IDetailView;
                // The outgoing view is disabled before it is removed so it can stop its own work.
                if (currentDetailView != null)
                    currentDetailView.Enabled = false;

                // Affiche la nouvelle
                currentView = newView;
                // MainGrid holds only one child view at a time.
                MainGrid.Children.Clear();
                newView.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                newView.VerticalContentAlignment = VerticalAlignment.Stretch;
                MainGrid.Children.Add(newView);
            }
            // Radio buttons are updated from State so programmatic switches, such as the forced
            // move to Infos, also move the selection.
            dataButton.IsChecked = State == States.DataState;
            infosButton.IsChecked = State == States.InfosState;
            alarmsButton.IsChecked = State == States.AlarmsState;
            fdrButton.IsChecked = State == States.FdrState;
            configurationButton.IsChecked = State == States.ConfigurationState;
            advancedButton.IsChecked = State == States.AdvancedState;
            recalibrationButton.IsChecked = State == States.RecalibrationState;
            fdrLegendExpander.Visibility = State == States.FdrState ? Visibility.Visible : Visibility.Collapsed;

            // Views that do not implement IDetailView are only displayed, never cleared or filled.
            var detailView = newView as IDetailView;
            if (detailView == null)
                return;
            detailView.Enabled = true;
            detailView.Clear();
            // Most tabs load their details on a background task so the UI stays responsive;
            // Configuration and Frames load synchronously on the calling thread.
            if (State != States.ConfigurationState && State != States.FramesState)
                Execute(() => detailView.DisplaySpecificDetails(Cyble));
            else
                detailView.DisplaySpecificDetails(Cyble);
        }

        #endregion

        #region Sub-methods

        private delegate void CmdVoid();

        /// <summary>
        /// Sets the application culture on the worker thread before running the command, because a
        /// new task does not take the UI thread's culture settings.
        /// </summary>
        private static void ExecuteThreaded(CmdVoid cmd)
        {
            try
            {
                Galrivan.RWCybleTool.Utils.Configuration.SetCulture();
                cmd();
            }
            catch (Exception ex)
            {
                // On failure the FrameManager wait is ended, the message is shown to the user and
                // a warning is logged, so the exception does not escape the task.
                FrameManager.GetInstance().EndWaiting();
                Logger.UIMessage(ex.Message);
                Logger.Instance.Log(Logger.Module.Comm, Logger.Level.Warning, string.Format("Execute exception {0}", ex.Message));
            }
        }

        /// <summary>
        /// Fire-and-forget: the task is not awaited, so ShowUserControls returns before the details
        /// are loaded.
        /// </summary>
        private static void Execute(CmdVoid cmd)
        {
            Task.Factory.StartNew(() => ExecuteThreaded(cmd));
        }

        private void FirePropertyChanged(string name)
        {
            // With no subscribers, no event is raised.
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #endregion

        #region Interface members

        /// <summary>
        /// The result comes from OperatingCybleManager.SinglePutInInitialMode for the displayed
        /// product; false blocks the back button from leaving the page.
        /// </summary>
        public bool CanQuitView()
        {
            return OperatingCybleManager.GetInstance().SinglePutInInitialMode(Cyble);
        }

        #endregion
    }
}
