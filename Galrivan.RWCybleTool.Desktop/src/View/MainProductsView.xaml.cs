/*
 * Hosts a product list and a product detail view side by side, and switches between them by
 * sliding a Viewer element sideways while fading one view out and the other in. The list view
 * raises an event that copies the selected scanned device into the shared Configuration. It then
 * either reuses a Cyble already known for that UID or starts identification through the
 * FrameManager singleton. The detail view raises an event that returns to the list. MultiCyble
 * chooses which view is shown, and detailViewIsSelected remembers the current one so CanQuitView
 * can ask OperatingCybleManager before the detail view is left.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.View.ProductsViews;
using Galrivan.RWCybleTool.Desktop.View.ProductsViews.Menus;
using Galrivan.RWCybleTool.Desktop.View.ProductsViews.Scan;
using Galrivan.RWCybleTool.MBusWiredManager.Scanning;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Desktop.View
{
    public partial class MainProductsView : UserControl, IVerifyingView, INotifyPropertyChanged
    {
        /// <summary>
        /// Sent as the property name when MultiCyble changes, so it must match that property's name
        /// for bindings to refresh.
        /// </summary>
        internal const string MultiCybleKey = "MultiCyble";
        /// <summary>
        /// Durations are in milliseconds. The slide and the fade-out use the long one and the
        /// fade-in uses the short one, so the incoming view is fully opaque before the slide ends.
        /// </summary>
        private const int LongDuration = 500;
        private const int ShortDuration = 300;

        private bool detailViewIsSelected;
        private bool loaded;
        /// <summary>
        /// True means the list view is shown; ChangeView receives its negation as singleView.
        /// </summary>
        private bool multiCyble = true;

        public MainProductsView()
        {
            InitializeComponent();
            Loaded += MainProductsViewLoaded;
            IsVisibleChanged += OnIsVisibleChanged;
            // The detail view gets a reference to this control before the click handlers are
            // wired.
            ProductDetailView.InitializeProductsView(this);
            ProductsListView.ExecuteMethod += ReadProductSelectedClick;
            ProductDetailView.ExecuteMethod += BackProductsListClick;
        }

        private void OnIsVisibleChanged(object sender,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Acts only when the control becomes visible with BackToList set. Clearing the flag
            // makes the reset happen once, and the view matching MultiCyble is applied without
            // animation.
            if (!IsVisible || !BackToList)
                return;

            BackToList = false;
            ChangeView(!MultiCyble, false);
        }
        private void MainProductsViewLoaded(object sender, RoutedEventArgs e)
        {
            // ChangeView sets loaded only when Width is explicitly set (not NaN). While Width is
            // NaN, every Loaded event reapplies the current view.
            if (loaded)
                return;

            ChangeView(!multiCyble, false);
        }

        private void FirePropertyChanged(string name)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public bool MultiCyble
        {
            get => multiCyble;
            set
            {
                // Assigning the current value does nothing: there is no view change and no
                // notification.
                if (multiCyble == value)
                    return;

                multiCyble = value;
                ChangeView(!multiCyble, false);

                FirePropertyChanged(MultiCybleKey);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool BackToList { get; set; }

        protected void ReadProductSelectedClick(object sender, EventArgs e)
        {
            // Vue produits unique
            ChangeView(true, true);

            // Pas de UID sélectionné : on sort.
            if (!FrameManager.GetInstance().SelectedMius.Any())
                return;

            // Identification du capteur sélectionné
            var scanAnswer = FrameManager.GetInstance().SelectedScanDevice;
            Configuration.PrimaryAddress = scanAnswer.PrimaryAddress;
            // int.Parse throws if SecondaryAddress is not integer text, and in that case the
            // reading configuration is not updated.
            Configuration.SecondaryAddress = int.Parse(scanAnswer.SecondaryAddress);
            ScanningHelper.ConfigFromScanningToReading();

            // Only the first selected UID is used when several are selected.
            var uid = FrameManager.GetInstance().SelectedMius.ElementAt(0);
            
            var cyble = CybleManager.GetCyble(uid);
            // A Cyble already known for this UID becomes the current MIU directly, and no
            // identification is started.
            if(cyble != null)
            {
                FrameManager.GetInstance().CurrentMiu = uid;
                return;
            }
            
            FrameManager.GetInstance().CurrentMiu = null;

            // Pilotage via scan secondaire M-BUS
            if (Configuration.ScanningMode == ConfigScanningMode.SecondaryAddress)
            {
                FrameManager.GetInstance().IdentifySecondary();
                return;
            }

            // Outside secondary-address scanning, identification is addressed by the scanned
            // primary address.
            FrameManager.GetInstance().Identify(scanAnswer.PrimaryAddress);
        }

        /// <summary>
        /// Clears the connection type and slides back to the list. MultiCyble itself is left
        /// unchanged.
        /// </summary>
        protected void BackProductsListClick(object sender, EventArgs e)
        {
            // Vue multi produits
            Configuration.ConnectionType = ConfigConnectionType.None;
            ChangeView(false, true);
        }

        private void ChangeView(bool singleView, bool withAnimation)
        {
            detailViewIsSelected = singleView;
            loaded = !Double.IsNaN(Width);

            var sb = new Storyboard();

            var da = new DoubleAnimation();
            sb.Children.Add(da);
            // With Width 1024, the detail view moves Viewer to X = -1024; with Width unset, it
            // moves to -800. The list view brings X back to 0. No From is set, so the slide starts
            // at the current offset.
            da.To = singleView ? (loaded ? -Width : -800) : 0;
            // A zero duration makes the switch immediate, which is used for load, visibility and
            // MultiCyble changes.
            da.Duration = new Duration(TimeSpan.FromMilliseconds(withAnimation ? LongDuration : 0));
            da.DecelerationRatio = 1;
            Storyboard.SetTarget(da, Viewer);
            Storyboard.SetTargetProperty(da, new PropertyPath("RenderTransform.X"));

            var da2 = new DoubleAnimation();
            sb.Children.Add(da2);
            da2.Duration = new Duration(TimeSpan.FromMilliseconds(withAnimation ? LongDuration : 0));
            da2.From = 1;
            da2.To = 0;
            // Fades out whichever view is being left.
            Storyboard.SetTarget(da2, singleView ? ProductsListView : (UserControl) ProductDetailView);
            Storyboard.SetTargetProperty(da2, new PropertyPath(OpacityProperty));

            var da3 = new DoubleAnimation();
            sb.Children.Add(da3);
            da3.Duration = new Duration(TimeSpan.FromMilliseconds(withAnimation ? ShortDuration : 0));
            da3.From = 0;
            da3.To = 1;
            Storyboard.SetTarget(da3, singleView ? ProductDetailView : (UserControl) ProductsListView);
            Storyboard.SetTargetProperty(da3, new PropertyPath(OpacityProperty));

            sb.Begin();
        }

        public bool CanQuitView()
        {
            // The list view can always be left. In the detail view, the answer comes from
            // SinglePutInInitialMode for the displayed Cyble.
            return !detailViewIsSelected || OperatingCybleManager.GetInstance().SinglePutInInitialMode(ProductDetailView.Cyble);
        }
    }
}
