/*
 * A user control that rebuilds a two-column grid of alarm icons and titles for a product.
 * DisplaySpecificDetails shows a waiting overlay and has the ProductAlarmsContext refresh its
 * alarm list. It then builds the grid on the UI thread, adding one image-and-label panel per
 * alarm. The overlay is closed at the end of the build, or in the catch block if anything fails.
 * Without a context or a product, nothing happens.
 */
namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Galrivan.RWCybleTool.Desktop.Alarms;
    using Galrivan.RWCybleTool.Desktop.Model;
    using Galrivan.RWCybleTool.Desktop.ViewModel.Product;
    using Galrivan.RWCybleTool.Manager.Utils.Model;
    using Galrivan.RWCybleTool.Manager.Utils.Resources;
    using Galrivan.RWCybleTool.Utils.Cyble;
    
    /// <summary>
    /// Logique d'interaction pour ProductAlarmsView.xaml
    /// </summary>
    public partial class ProductAlarmsView : UserControl, IDetailView
    {
        /// <summary>
        /// Read once from DataContext in the constructor, and no later DataContext change updates
        /// it.
        /// </summary>
        private readonly ProductAlarmsContext ctx;

        public ProductAlarmsView()
        {
            this.InitializeComponent();
            this.ctx = this.DataContext as ProductAlarmsContext;
        }

        /// <summary>
        /// Plain flag that is not passed to the context.
        /// </summary>
        public bool Enabled { get; set; }

        public void DisplaySpecificDetails(ICyble cyble)
        {
            if (this.ctx == null)
            {
                return;
            }

            if (cyble == null)
            {
                return;
            }

            // The waiting overlay opened here is closed at the end of UpdateAlarmDisplay, or
            // below if an exception occurs in between.
            FrameManager.GetInstance().SendEvent(new EventWaiting(true, ResxStrings.ReadingMessage, false));
            try
            {
                this.UpdateAlarm(this.ctx, cyble);
            }
            catch
            {
                FrameManager.GetInstance().SendEvent(new EventWaiting(false, null, false));
                // Rethrows the original exception once the overlay is closed.
                throw;
            }
        }

        private void UpdateAlarm(ProductAlarmsContext ctx, ICyble cyble)
        {
            ctx.UpdateAlarmList(cyble);
            // Invoke waits for the grid to be rebuilt, so a failure there also reaches the catch
            // block in DisplaySpecificDetails.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    this.UpdateAlarmDisplay(ctx, cyble);
                }));
        }

        public void Clear()
        {
        }

        private void UpdateAlarmDisplay(ProductAlarmsContext ctx, ICyble cyble)
        {
            ctx.UpdateExternal(cyble.Id);
            this.alarmsGrid.Children.Clear();
            this.alarmsGrid.RowDefinitions.Clear();
            // The first row exists before the loop, so alarms 0 and 1 both land in row 0.
            this.alarmsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            int i = 0;
            int row = 0, col = 0;
            foreach (Alarm alarm in ctx.AlarmList)
            {
                var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(40, 5, 5, 5), HorizontalAlignment = HorizontalAlignment.Stretch };
                // The icon path from the alarm is used as a relative URI, and each icon is shown
                // at 80 by 80.
                var img = new Image { Source = new BitmapImage(new System.Uri(alarm.Image, System.UriKind.Relative)), Width = 80, Height = 80 };
                var lbl = new Label { Content = alarm.Title, Style = (Style)this.FindResource("TitleLabelStyle") };
                panel.Children.Add(img);
                panel.Children.Add(lbl);                                
                Grid.SetRow(panel, row);
                Grid.SetColumn(panel, col);
                this.alarmsGrid.Children.Add(panel);
                col++;
                // Two panels per row: alarm 0 goes to row 0 column 0, alarm 1 to row 0 column 1
                // and then a new row starts, and alarm 2 goes to row 1 column 0; an even count
                // leaves an empty auto-height row at the end.
                if (i % 2 != 0)
                {
                    this.alarmsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    row++;
                    col = 0;
                }

                i++;
            }

            FrameManager.GetInstance().SendEvent(new EventWaiting(false, null, false));
        }
    }
}
