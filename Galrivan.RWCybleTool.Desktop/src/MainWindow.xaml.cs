using Galrivan.ClientControl;
using Galrivan.RWCybleTool.Desktop.View.Dialog;
using Galrivan.RWCybleTool.Desktop.ViewModel;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Galrivan.RWCybleTool.Desktop
{
    public partial class MainWindow : GalrivanWindow
    {
        /// <summary>
        /// Main window
        /// </summary>
        private static GalrivanWindow main;

        public MainWindow()
        {
            // The static field is set before InitializeComponent, so alerts raised while the
            // window is built already use this window as owner. A later MainWindow instance
            // replaces it.
            main = this;
            this.InitializeComponent();
            var lic = ManagerFactory.License();
            // Title is built as "<WiredMBus text> - <licence mode> - <assembly version>"; with no
            // version the last part is empty but the separator stays.
            this.Title = Desktop.Resources.ResxStrings.WiredMBus + " - " + lic.UserMode + " - " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        }

        /// <summary>
        /// Main window is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Software-only rendering is set process-wide, so it affects every window of the tool,
            // not only this one.
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            MainWindowDataContext data = this.DataContext as MainWindowDataContext;
            // Without a MainWindowDataContext the window shows nothing extra and stays idle.
            if (data == null)
                return;
            data.Show(this);
        }

        /// <summary>
        /// Closing Main Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            MainWindowDataContext data = this.DataContext as MainWindowDataContext;
            if (data == null)
                return;
            // Closing is cancelled whenever the data context's Close returns false, so the window
            // stays open; with no MainWindowDataContext, closing always goes ahead.
            e.Cancel = !data.Close();
        }

        /// <summary>
        /// User alert message
        /// </summary>
        /// <param name="msg">message to display</param>
        /// <param name="caption">caption of message</param>
        /// <param name="withOutImage">true if image must not be displayed</param>
        private static void UserMessageShow(string msg, string caption, bool withOutImage = false)
        {
            UserMessageWindow.Show(main, msg, caption, withOutImage);
        } //UserMessageShow()

        private static void UserMessageShow(string msg, string msg2, string caption, bool withOutImage = false)
        {
            UserMessageWindow.Show(main, msg, msg2, caption, withOutImage);
        } //UserMessageShow()

        /// <summary>
        /// Alert message
        /// </summary>
        /// <param name="msg">message to display</param>
        /// <param name="caption">caption of message</param>
        /// <param name="withOutImage">true if image must not be displayed</param>
        public static void UserMessage(string msg, string caption, bool withOutImage = false)
        {
            // Without a main window or dispatcher there is no owner to attach to, so a plain
            // message box is shown; msg2 and withOutImage are dropped here.
            if (main == null || main.Dispatcher == null)
            {
                MessageBox.Show(msg, caption);
            }
            else
            {
                try
                {
                    //Operation is allowd to access resources
                    if (main.Dispatcher.CheckAccess())
                    {
                        UserMessageShow(msg, caption, withOutImage);
                    }
                    else //operation is not allowd to access resources, call dispatcher
                    {
                        //Operation is running on non UI thread. Initiate Dispatcher and delegate method
                        main.Dispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new System.Action(
                                delegate ()
                                {
                                    //UI thread operation
                                    UserMessageShow(msg, caption, withOutImage);
                                }
                            )
                        );
                    }
                }
                catch (Exception ex)
                {
                    // Any failure of the custom alert, including one thrown inside the dispatched
                    // call, falls back to a plain message box so the text still reaches the user.
                    if (Logger.Instance != null)
                    {
                        Logger.Instance.Log(Logger.Module.BASIC_LOG, Logger.Level.INFO, $"MainWindow->UserMessage Exception {ex.Message}");
                        Logger.Instance.Log(Logger.Module.BASIC_LOG, Logger.Level.INFO, string.Format("MainWindow->UserMessage Error {0} {1} ", msg, caption));
                    }
                    MessageBox.Show(msg, caption);
                }
            }
        } //UserMessage()

        /// <summary>
        /// Alert message
        /// </summary>
        /// <param name="msg">message to display</param>
        /// <param name="msg2">second message to display (in different window part)</param>
        /// <param name="caption">caption of message</param>
        /// <param name="withOutImage">true if image must not be displayed</param>
        public static void UserMessage(string msg, string msg2, string caption, bool withOutImage = false)
        {
            // Fallback shows only msg and caption; msg2 and withOutImage are lost.
            if (main == null || main.Dispatcher == null)
            {
                MessageBox.Show(msg, caption);
            }
            else
            {
                try
                {
                    //Operation is allowd to access resources
                    if (main.Dispatcher.CheckAccess())
                    {
                        UserMessageShow(msg, msg2, caption, withOutImage);
                    }
                    else //operation is not allowd to access resources, call dispatcher
                    {
                        //Operation is running on non UI thread. Initiate Dispatcher and delegate method
                        main.Dispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new System.Action(
                                delegate ()
                                {
                                    //UI thread operation
                                    UserMessageShow(msg, msg2, caption, withOutImage);
                                }
                            )
                        );
                    }
                }
                catch (Exception ex)
                {
                    if (Logger.Instance != null)
                    {
                        Logger.Instance.Log(Logger.Module.BASIC_LOG, Logger.Level.INFO, $"MainWindow->UserMessage Exception {ex.Message}");
                        Logger.Instance.Log(Logger.Module.BASIC_LOG, Logger.Level.INFO, string.Format("MainWindow->UserMessage Error {0} {1} ", msg, caption));
                    }
                    // The fallback drops msg2, so the second message part is not shown when the
                    // custom window fails.
                    MessageBox.Show(msg, caption);
                }
            }
        } //UserMessage()
    } //class MainWindow
} //Galrivan.RWCybleTool.Desktop
