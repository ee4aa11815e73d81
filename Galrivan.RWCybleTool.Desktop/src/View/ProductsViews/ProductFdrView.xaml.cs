/*
 * Shows a device's FDR data in four data grids (volume, leakage, backflow and peaks), each with
 * its own show flag plus one combined show-all flag. DisplaySpecificDetails uses the
 * ProductFdrContext found in the DataContext at construction and has it load the device through
 * UpdateExternal on the UI thread. It then rebuilds each grid's columns from the context's column
 * lists and notifies the Visibility properties. Those properties are refreshed only by Display,
 * which runs after each update and from the display button, so changes to the show flags appear on
 * screen only then. Waiting events bracket the load, and the lock event is always released.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.View;
using Galrivan.RWCybleTool.Desktop.ViewModel;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    /// <summary>
    /// Logique d'interaction pour ProductFdrView.xaml
    /// </summary>
    public partial class ProductFdrView : UserControl, IDetailView, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These strings must match the Visibility property names exactly, because Display raises
        /// PropertyChanged with them.
        /// </summary>
        private const string VISIBILITY_VOLUME_KEY = "VisibilityVolume";
        private const string VISIBILITY_LEAKAGE_KEY = "VisibilityLeakage";
        private const string VISIBILITY_BACKFLOW_KEY = "VisibilityBackflow";
        private const string VISIBILITY_PEAK_KEY = "VisibilityPeak";

        /// <summary>
        /// Show-all flag. The four per-section getters OR it in, and setting any per-section flag
        /// recomputes it as the AND of the four stored flags.
        /// </summary>
        private bool canDisplayAll;
        private bool canDisplayVolume;
        private bool canDisplayLeakage;
        private bool canDisplayBackflow;
        private bool canDisplayPeak;
        /// <summary>
        /// Reset whenever a different device Id arrives; while it is false, DisplaySpecificDetails
        /// reloads the data.
        /// </summary>
        private bool alreadyRead;
        /// <summary>
        /// Bold cell style for index columns, built the first time it is needed and then reused.
        /// </summary>
        private Style style;
        /// <summary>
        /// Id of the device last loaded, compared against each incoming device Id.
        /// </summary>
        private string miu;

        ProductFdrContext ctx;

        public bool CanDisplayAll
        {
            get
            {
                return this.canDisplayAll;
            }
            set
            {
                if (this.canDisplayAll != value)
                {
                    this.canDisplayAll = value;
                    // OR-ing can only turn flags on. Setting true turns all four on, while setting
                    // false leaves the four stored flags, and so their getters, as they were.
                    this.canDisplayVolume |= this.canDisplayAll;
                    this.canDisplayLeakage |= this.canDisplayAll;
                    this.canDisplayBackflow |= this.canDisplayAll;
                    this.canDisplayPeak |= this.canDisplayAll;

                    // All five names are raised because each per-section getter depends on this
                    // flag.
                    FirePropertyChanged("CanDisplayAll");
                    FirePropertyChanged("CanDisplayVolume");
                    FirePropertyChanged("CanDisplayLeakage");
                    FirePropertyChanged("CanDisplayBackflow");
                    FirePropertyChanged("CanDisplayPeak");
                }
            }
        }
        public bool CanDisplayVolume
        {
            get
            {
                return this.canDisplayVolume || this.CanDisplayAll;
            }
            set
            {
                // The comparison goes through the getter, which includes the show-all flag, so
                // setting false while show-all is true still counts as a change.
                if (this.CanDisplayVolume != value)
                {
                    this.canDisplayVolume = value;
                    // Example: with all four true, setting volume false stores false and makes
                    // show-all false. CanDisplayVolume now reads false while the other three still
                    // read true from their stored flags.
                    canDisplayAll = this.canDisplayVolume && this.canDisplayBackflow
                                    && this.canDisplayLeakage && this.canDisplayPeak;

                    FirePropertyChanged("CanDisplayAll");
                    FirePropertyChanged("CanDisplayVolume");
                }
            }
        }
        public bool CanDisplayLeakage
        {
            get
            {
                return this.canDisplayLeakage || this.CanDisplayAll;
            }
            set
            {
                if (this.CanDisplayLeakage != value)
                {
                    this.canDisplayLeakage = value;
                    // Same recompute as for volume: show-all is true only when all four stored
                    // flags are.
                    canDisplayAll = this.canDisplayVolume && this.canDisplayBackflow
                                    && this.canDisplayLeakage && this.canDisplayPeak;

                    FirePropertyChanged("CanDisplayAll");
                    FirePropertyChanged("CanDisplayLeakage");
                }
            }
        }
        public bool CanDisplayBackflow
        {
            get
            {
                return this.canDisplayBackflow || this.CanDisplayAll;
            }
            set
            {
                if (this.CanDisplayBackflow != value)
                {
                    this.canDisplayBackflow = value;
                    canDisplayAll = this.canDisplayVolume && this.canDisplayBackflow
                                    && this.canDisplayLeakage && this.canDisplayPeak;

                    FirePropertyChanged("CanDisplayAll");
                    FirePropertyChanged("CanDisplayBackflow");
                }
            }
        }
        public bool CanDisplayPeak
        {
            get
            {
                return this.canDisplayPeak || this.CanDisplayAll;
            }
            set
            {
                if (this.CanDisplayPeak != value)
                {
                    this.canDisplayPeak = value;
                    canDisplayAll = this.canDisplayVolume && this.canDisplayBackflow
                                    && this.canDisplayLeakage && this.canDisplayPeak;

                    FirePropertyChanged("CanDisplayAll");
                    FirePropertyChanged("CanDisplayPeak");
                }
            }
        }

        public System.Windows.Visibility VisibilityVolume
        {
            get
            {
                // The bound visibility changes on screen only when Display raises its name.
                return this.CanDisplayVolume ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public System.Windows.Visibility VisibilityLeakage
        {
            get
            {
                return this.CanDisplayLeakage ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public System.Windows.Visibility VisibilityBackflow
        {
            get
            {
                return this.CanDisplayBackflow ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public System.Windows.Visibility VisibilityPeak
        {
            get
            {
                return this.CanDisplayPeak ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Only stored; nothing in this view reads it.
        /// </summary>
        public bool Enabled { get; set; }

        public ProductFdrView()
        {
            this.alreadyRead = false;
            this.InitializeComponent();
            // Taken once after InitializeComponent. If the XAML DataContext is not a
            // ProductFdrContext, ctx stays null and no data is ever loaded.
            ctx = this.DataContext as ProductFdrContext;
        }

        private void FirePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void DisplayFdrButtonClick(object sender, RoutedEventArgs e)
        {
            // Re-evaluates the four visibilities after the user has changed the show flags.
            Display();
        }

        public void DisplaySpecificDetails(ICyble cyble)
        {
            if (cyble == null)
            {
                return;
            }

            // String.Compare orders null before any string, so the first device, with miu still
            // null, always triggers a load.
            if (String.Compare(this.miu, cyble.Id) != 0)
            {
                this.alreadyRead = false;
            }

            if (this.alreadyRead == false)
            {
                this.miu = cyble.Id;
                // Each load starts with every section shown.
                this.CanDisplayAll = true;

                if (ctx == null)
                {
                    return;
                }
                // The lock event is paired with the unlock in finally, so it is released even when
                // the update throws.
                FrameManager.GetInstance().SendEvent(new EventLockWaiting(true));
                FrameManager.GetInstance().SendEvent(new EventWaiting(true, ResxStrings.ReadingMessage, false));
                try
                {
                    // Runs on the UI thread through the dispatcher and blocks until it finishes,
                    // so the unlock below waits for the full update.
                    UpdateFdr(ctx, cyble);
                }
                finally
                {
                    FrameManager.GetInstance().SendEvent(new EventLockWaiting(false));
                }
            }
        }

        public void Clear()
        {
            if (ctx == null)
            {
                return;
            }
            ctx.Clear();
        }

        private void InitializeStyle()
        {
            // FindResource looks up the named base style through the element's and the
            // application's resources.
            Style resource = (Style)this.FindResource("SmallCenteredBodyContentDataGridCellStyle");
            if (resource != null)
            {
                // The derived style keeps every setter of the base style and adds bold text.
                style = new Style(typeof(DataGridCell), resource);
                style.Setters.Add(new Setter(DataGridCell.FontWeightProperty, FontWeights.Bold));
            }
        }

        private void UpdateFdr(ProductFdrContext ctx, ICyble cyble)
        {
            // Dispatcher.Invoke blocks until the delegate has run. A caller on a worker thread
            // therefore has the data loaded before the call returns, and on the UI thread the
            // delegate runs in place.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                UpdateFdrDisplay(ctx, cyble);
            }));
        }

        private void UpdateFdrDisplay(ProductFdrContext ctx, ICyble cyble)
        {
            // The order matters. The context must hold the new data and column lists before the
            // headers are rebuilt from them, and the visibilities are raised last.
            ctx.UpdateExternal(cyble);
            UpdateHeaders(ctx);
            Display();
        }

        private DataGridTextColumn GenerateHeader(Binding binding, ProductFdrContext.Column column)
        {
            DataGridTextColumn dataGridTextcolum = new DataGridTextColumn();

            // The column title comes from the context's column name, and the cell value comes from
            // the binding built by UpdateHeaders.
            dataGridTextcolum.Header = column.Name;
            dataGridTextcolum.Binding = binding;

            // Columns with Index zero or below act as the row-header column: they get bold cells
            // from the derived style and a fixed width of 100.
            if (column.Index <= 0)
            {
                // specific display for header row
                if (style == null)
                {
                    this.InitializeStyle();
                }

                if (style != null)
                {
                    dataGridTextcolum.CellStyle = style;
                }

                dataGridTextcolum.Width = 100;
            }

            return dataGridTextcolum;
        }

        private void UpdateHeaders(ProductFdrContext ctx)
        {
            var leakageColumn = ctx.LeakageColumns;

            // Columns are cleared first so each update replaces the previous layout instead of
            // adding to it. The same pattern repeats for the backflow, peaks and volume grids.
            this.leakageDataGrid.Columns.Clear();
            foreach (ProductFdrContext.Column column in leakageColumn)
            {
                // Example: a column with Index 3 binds its cells to Properties[3].Value of each
                // row item.
                Binding binding = new Binding(String.Format("Properties[{0}].Value", column.Index));

                this.leakageDataGrid.Columns.Add(GenerateHeader(binding, column));
            }

            var backflowColumn = ctx.BackflowColumns;
            this.backflowDataGrid.Columns.Clear();
            foreach (ProductFdrContext.Column column in backflowColumn)
            {
                Binding binding = new Binding(String.Format("Properties[{0}].Value", column.Index));

                this.backflowDataGrid.Columns.Add(GenerateHeader(binding, column));
            }

            var peakColumn = ctx.PeaksColumns;
            this.peaksDataGrid.Columns.Clear();
            foreach (ProductFdrContext.Column column in peakColumn)
            {
                Binding binding = new Binding(String.Format("Properties[{0}].Value", column.Index));

                this.peaksDataGrid.Columns.Add(GenerateHeader(binding, column));
            }

            var volumeColumn = ctx.VolumeColumns;
            this.volumeDataGrid.Columns.Clear();
            foreach (ProductFdrContext.Column column in volumeColumn)
            {
                Binding binding = new Binding(String.Format("Properties[{0}].Value", column.Index));

                this.volumeDataGrid.Columns.Add(GenerateHeader(binding, column));
            }
        }

        private void Display()
        {
            // Raises the four Visibility names so that bindings re-read them from the current show
            // flags.
            this.FirePropertyChanged(VISIBILITY_VOLUME_KEY);
            this.FirePropertyChanged(VISIBILITY_LEAKAGE_KEY);
            this.FirePropertyChanged(VISIBILITY_BACKFLOW_KEY);
            this.FirePropertyChanged(VISIBILITY_PEAK_KEY);
        }

        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Forwards wheel scrolling from the grid to the outer scroll viewer. One notch up
            // gives a Delta of 120, which lowers the offset by 120 and scrolls toward the top.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
        }
    }
}
