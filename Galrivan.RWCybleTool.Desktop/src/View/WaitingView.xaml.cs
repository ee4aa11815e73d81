/*
 * An overlay control that shows a waiting message and offers a button to disconnect. The message
 * defaults to a resource text. The button sends a waiting event with the cancel text and then
 * queues the disconnect. The disconnect runs FrameManager.Disconnect on a BackgroundWorker and
 * collapses this view when it completes.
 */
namespace Galrivan.RWCybleTool.Desktop.View
{
    using System.ComponentModel;
    using Galrivan.RWCybleTool.Desktop.Model;
    using Galrivan.RWCybleTool.Desktop.Resources;
    using Galrivan.RWCybleTool.Manager.Utils.Model;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour WaitingView.xaml
    /// </summary>
    public partial class WaitingView : UserControl
    {
        private string message;

        public WaitingView()
        {
            this.InitializeComponent();
            this.Message = ResxStrings.WaitingMessage;
        }

        /// <summary>
        /// Gets ou sets the message
        /// </summary>
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                // Null and empty both show as an empty label, and an unchanged value skips the
                // label update.
                if (this.message == value)
                {
                    return;
                }
                else
                {
                    this.message = string.IsNullOrEmpty(value) ? string.Empty : value;
                    this.waitingLabel.Content = this.message;
                }
            }
        }

        private delegate void GetDisconnectMethod();

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            FrameManager.GetInstance().SendEvent(new EventWaiting(true, ResxStrings.Cancel, false));
            // BeginInvoke returns at once, so the click handler finishes before the disconnect
            // starts.
            this.Dispatcher.BeginInvoke(new GetDisconnectMethod(this.DisconnectTry));
        }

        private void DisconnectTry()
        {
            BackgroundWorker add = new BackgroundWorker();
            // Disconnect runs off the UI thread, and RunWorkerCompleted comes back on the starting
            // UI thread, where setting Visibility is allowed.
            add.DoWork += (sender, args) => { FrameManager.GetInstance().Disconnect(); };
            add.RunWorkerCompleted += (sender, args) => { this.Visibility = Visibility.Collapsed; };
            add.RunWorkerAsync();
        }
    }
}
