using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Galrivan.Mcn.Utils.Wpf.SplashScreen
{
    /// <summary>
    /// Shows a small window with a message while the program starts, on a thread of its own so
    /// that it stays drawn while the start goes on.
    /// </summary>
    public class SplashScreenController
    {
        private static readonly SplashScreenController instance = new SplashScreenController();
        private Window window;

        private SplashScreenController()
        {
        }

        /// <summary>
        /// The controller of the program
        /// </summary>
        public static SplashScreenController Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Shows the splash screen with the message, unless it is shown already.
        /// </summary>
        public void ShowSplashScreen(string message)
        {
            if (window != null)
            {
                return;
            }

            var shown = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                window = new Window
                {
                    Content = new TextBlock { Text = message, Margin = new Thickness(40), FontSize = 20 },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.None,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true
                };
                window.Closed += (sender, args) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                window.Show();
                shown.Set();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.WaitOne();
        }

        /// <summary>
        /// Closes the splash screen when it is shown.
        /// </summary>
        public void CloseSplashScreen()
        {
            var shownWindow = window;
            window = null;
            if (shownWindow != null)
            {
                shownWindow.Dispatcher.Invoke(shownWindow.Close);
            }
        }
    }
}
