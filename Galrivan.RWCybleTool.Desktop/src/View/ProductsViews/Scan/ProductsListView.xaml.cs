using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Manager.Utils.Frames.Scanning;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.MBusWiredManager.Scanning;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Scan
{
    /// <summary>
    /// The meters found by the scan, listed as they are found; the one picked is read.
    /// </summary>
    public partial class ProductsListView : UserControl
    {
        public ProductsListView()
        {
            InitializeComponent();
            Instance = this;
            FrameManager.GetInstance().AddListener(Received);
        }

        /// <summary>
        /// The list of the program.
        /// </summary>
        public static ProductsListView Instance { get; private set; }

        /// <summary>
        /// A meter was picked: SelectedMius and SelectedScanDevice name it.
        /// </summary>
        public event EventHandler ExecuteMethod;

        public ObservableCollection<IScanningAnswer> Answers { get; } = new ObservableCollection<IScanningAnswer>();

        public void Init()
        {
            Answers.Clear();
        }

        /// <summary>
        /// The scan reports each meter it finds with the waiting message.
        /// </summary>
        private void Received(EventArgs evt)
        {
            if (!(evt is EventWaiting))
            {
                return;
            }
            var answers = ScanningHelper.Answers.ToList();
            Dispatcher.Invoke(new Action(() =>
            {
                Answers.Clear();
                answers.ForEach(Answers.Add);
            }));
        }

        private void ReadClick(object sender, RoutedEventArgs e)
        {
            var answer = list.SelectedItem as IScanningAnswer;
            if (answer == null)
            {
                return;
            }
            FrameManager.GetInstance().SelectedMius = new[] { answer.MiuId };
            FrameManager.GetInstance().SelectedScanDevice = answer;
            ExecuteMethod?.Invoke(this, EventArgs.Empty);
        }
    }
}
