/*
 * Splits a bound collection of ViewDataParameter items into two lists for display. The ids for
 * each list come from the M-Bus wired parameter configuration. ListParamsDown holds the device id,
 * type, version, manufacturer and capacity parameters, and ListParamsUp holds the mode and
 * receiver parameters. A non-empty ItemsSource builds both lists. Later collection-change events
 * rebuild only the up list. IsGasCyble is relayed as a property change, and the update button
 * forwards to the view model's linked-parameter command.
 */
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Desktop.Controls;
using Galrivan.RWCybleTool.Desktop.ViewModel;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration
{
    /// <summary>
    /// Interaction logic for ConfigurationStandardView.xaml
    /// </summary>
    public partial class ConfigurationStandardView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The constructor gives this list an empty Value, so bindings see an empty list rather
        /// than null before any items arrive.
        /// </summary>
        public ViewElement<List<ViewDataParameter>> ListParamsDown { get; set; }
        public ViewElement<List<ViewDataParameter>> ListParamsUp { get; set; }

        /// <summary>
        /// Stays null until InitListUp first runs.
        /// </summary>
        public IEnumerable<string> ListLabelsUp { get; set; }

        public ConfigurationStandardView()
        {
            InitializeComponent();
            ListParamsDown = new ViewElement<List<ViewDataParameter>>
            {
                Value = new List<ViewDataParameter>()
            };
            ListParamsUp = new ViewElement<List<ViewDataParameter>>
            {
                Value = new List<ViewDataParameter>()
            };
        }

        #region NotifyDataChanged

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ConfigurationStandardView), new UIPropertyMetadata(null, OnItemsSourceChanged));

        private static void OnItemsSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var view = o as ConfigurationStandardView;
            if (view != null)
            {
                view.ItemsSourceChanged();
            }
        }
        /// <summary>
        /// An ItemsSource that is not an IEnumerable of ViewDataParameter, or that is empty, is
        /// ignored. In that case no handler is attached, and both lists keep whatever they held
        /// before.
        /// </summary>
        private void ItemsSourceChanged()
        {
            var items = ItemsSource as IEnumerable<ViewDataParameter>;
            if (items == null || !items.Any()) { return; }

            var watcher = items as INotifyCollectionChanged;
            if (watcher != null)
            {
                // The handler is attached only when the source raises collection changes; a plain
                // list is read once.
                watcher.CollectionChanged += OnCollectionChanged;
            }
            InitList(items);

        }

        /// <summary>
        /// Only the up list is rebuilt here; the down list keeps the items chosen when ItemsSource
        /// was set.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            var items = ItemsSource as IEnumerable<ViewDataParameter>;
            if (items == null) { return; }
            InitListUp(items);
        }

        private void InitList(IEnumerable<ViewDataParameter>  items)
        {
            // The configuration is always taken for ProductType.MBusWired; ToInt turns each
            // ParamReference into the numeric id compared with ViewDataParameter.Id.
            var pc = ManagerFactory.ParametersConfig(ProductType.MBusWired);
            InitListUp(items);
            var resNewDown = new List<ViewDataParameter>();


            var indexDown = new List<int>
            {
                pc.ToInt(ParamReference.ID_DEVICE),
                pc.ToInt(ParamReference.ID_TYPE),
                pc.ToInt(ParamReference.ID_VERSION),
                pc.ToInt(ParamReference.ID_MANUFACTURER),
                pc.ToInt(ParamReference.ID_CAPACITY)
            };

            // Where keeps the order of the source items, not the order of indexDown, and keeps any
            // duplicate ids.
            resNewDown.AddRange(items.Where(arg => indexDown.Contains(arg.Id)));
            ListParamsDown.Value = resNewDown;

            // ItemsSource is announced again along with the new down list.
            FirePropertyChanged(NameOf<ConfigurationStandardView>.Property(model => model.ItemsSource));
            FirePropertyChanged(NameOf<ConfigurationStandardView>.Property(model => model.ListParamsDown));

        }

        private void InitListUp(IEnumerable<ViewDataParameter>  items)
        {
            var pc = ManagerFactory.ParametersConfig(ProductType.MBusWired);
            var resNewUp = new List<ViewDataParameter>();



            var indexUp = new List<int>
            {
                pc.ToInt(ParamReference.ID_MODE),
                pc.ToInt(ParamReference.ID_RECEIVER)
            };


            resNewUp.AddRange(items.Where(arg => indexUp.Contains(arg.Id)));
            // Exactly one match hides the labels. Any other count, including zero, yields two
            // labels: Mode and an empty string. For example, with both mode and receiver present
            // the labels are Mode and an empty string.
            ListLabelsUp = resNewUp.Count == 1 ? null : new[] { ResxStrings.Mode, string.Empty };


            // Notifying once with Value cleared and again with the new list makes bound controls
            // give up the old list before they receive the new one.
            ListParamsUp.Value = null;
            FirePropertyChanged(NameOf<ConfigurationStandardView>.Property(model => model.ListParamsUp));
            ListParamsUp.Value = resNewUp;
            FirePropertyChanged(NameOf<ConfigurationStandardView>.Property(model => model.ListParamsUp));
            FirePropertyChanged(NameOf<ConfigurationStandardView>.Property(model => model.ListLabelsUp));

        }

        #endregion NotifyDataChanged

        public bool IsGasCyble
        {
            get { return (bool)GetValue(IsGasCybleProperty); }
            set { SetValue(IsGasCybleProperty, value); }
        }

        public static readonly DependencyProperty IsGasCybleProperty =
            DependencyProperty.Register("IsGasCyble", typeof(bool), typeof(ConfigurationStandardView), new UIPropertyMetadata(false, OnIsGasCybleChanged));

        private static void OnIsGasCybleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var view = o as ConfigurationStandardView;
            if (view != null)
            {
                 view.OnIsGasCybleChanged();
            }
        }

        private void OnIsGasCybleChanged()
        {
            // Forwards the dependency property change as a PropertyChanged event named IsGasCyble.
            FirePropertyChanged(IsGasCybleProperty.Name);
        }

        private void FirePropertyChanged(string name)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private void UpdateParams_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when the DataContext is not a ParametersViewModel; otherwise it runs
            // the command with this view as its parameter.
            var viewModel = DataContext as ParametersViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.UpdateLinkedParametersCmd.Execute(this);
        }
    }
}
