/*
 * A WPF dialog that shows a title and a message and closes itself with a Yes result after 15
 * seconds. A one-second System.Timers.Timer raises ticks on a worker thread, and each tick is
 * passed to the UI thread through the Dispatcher. On the UI thread the counter goes down and the
 * OK button shows the remaining time. The OK button, the Cancel button and the expiring countdown
 * all end in CloseWindow. CloseWindow stops the timer and records both a WPF result and a WinForms
 * result for the caller.
 */
namespace Galrivan.RWCybleTool.Desktop.View
{
    using System.Timers;
    using System.Windows;

    /// <summary>
    /// Logique d'interaction pour MessageBoxTimer.xaml
    /// </summary>
    public partial class MessageBoxTimer : Window
	{
        /// <summary>
        /// Read by the caller after closing: OK from the OK button, Cancel from the cancel button,
        /// Yes when the countdown runs out.
        /// </summary>
        public System.Windows.Forms.DialogResult WinFormDialogResult;
        private readonly System.Timers.Timer msgTimer;
        /// <summary>
        /// Seconds left, starting at 15, so the first tick shows "OK 14s" and the fifteenth tick
        /// closes the window.
        /// </summary>
        private int disposeTimer;

        public MessageBoxTimer(string title, string message)
		{
			this.InitializeComponent();
			    this.Title = title;
                this.lblMessage.Content =  message;
                this.disposeTimer = 15;
                this.msgTimer = new System.Timers.Timer(1000);
                this.msgTimer.Elapsed += this.DisplayTimerInOkButton;
                this.msgTimer.Start();
                // Disposes the timer on every way of closing, including the title-bar close that
                // never goes through CloseWindow.
                this.Closed += (s, e) => this.msgTimer.Dispose();
		}

        private delegate void CountDownMethod();

        private void DisplayTimerInOkButton(object source, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so the countdown must run on the UI thread to
            // touch the button and close the window.
            this.Dispatcher.Invoke(new CountDownMethod(this.CountDown));
        }

        private void CountDown()
        {
            this.disposeTimer--;
            if (this.disposeTimer == 0)
            {
                this.CloseWindow(true, System.Windows.Forms.DialogResult.Yes);
            }
            
            // This line also runs on the closing tick, so the button text is set to "OK 0s" as the
            // window closes.
            this.btnAutoOk.Content = "OK " + this.disposeTimer.ToString()+"s";
        }

        private void BntOkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.CloseWindow(true, System.Windows.Forms.DialogResult.OK);
        }
        
        private void BntCancelClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.CloseWindow(false, System.Windows.Forms.DialogResult.Cancel);
        }

        private void CloseWindow(bool dialogResult, System.Windows.Forms.DialogResult winFormDialogResult)
        {
            this.msgTimer.Stop();
            this.msgTimer.Dispose();
            this.DialogResult = dialogResult;
            this.WinFormDialogResult = winFormDialogResult;
            this.Close();
        }
    }
}
