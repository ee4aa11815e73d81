/*
 * Starts the WPF desktop application. On startup it shows a splash screen, loads configuration and
 * culture, checks the licence, asks a Manufacturer-mode user to sign in, then creates and shows
 * the main window. A static timer, started when the class is first used, calls the Windows power
 * API every 20 seconds so the machine does not go to sleep. Unhandled exceptions go through two
 * handlers: the dispatcher handler shows them and marks them handled, while the app-domain handler
 * logs them, offers to save the frame list to XML and then exits. Every startup failure closes the
 * splash screen and ends the process with exit code 0.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.Desktop
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App
    {
        #region Attributes

        /// <summary>
        /// Class-wide log4net logger, used on error paths and from static members, where the
        /// instance logger below is not reachable.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(App));

        /// <summary>
        /// Instance logger with UI message callbacks. It is only assigned in ApplicationStartup, so
        /// Initialize and CheckLicence must run after that assignment.
        /// </summary>
        private LoggerTool logger;

        #endregion

        #region Inner types

        /// <summary>
        /// flag used by SetThreadExecutionState test
        /// </summary>
        [Flags]
        public enum ExecutionState : uint
        {
            /// <summary>
            /// These values match the Win32 SetThreadExecutionState flags. Only ES_SYSTEM_REQUIRED
            /// is passed below, without ES_CONTINUOUS, so each call resets the system idle timer
            /// once instead of holding a lasting requirement.
            /// </summary>
            ES_CONTINUOUS = 0x80000000,
            ES_DISPLAY_REQUIRED = 0x00000002,
            ES_SYSTEM_REQUIRED = 0x00000001
        }

        #endregion

        #region // API

        /// <summary>
        /// Windows API used to lock PC
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        protected static extern ExecutionState SetThreadExecutionState(ExecutionState state);

        #endregion

        #region Attributes

        /// <summary>
        /// Passed as the timer's state object; Task ignores its argument.
        /// </summary>
        static readonly object stat = new object();

        /// <summary>
        /// Held in a static field so the System.Threading.Timer stays referenced and is not
        /// garbage-collected, which would silently stop the callbacks.
        /// </summary>
        private static Timer timer;

        /// <summary>
        /// Static contructor
        /// </summary>
        static App()
        {
            try
            {
                // The first callback comes after 2000 ms, then one every 20000 ms on a thread-pool
                // thread. The timer is never disposed here. A creation error is swallowed, so the
                // app still starts without the keep-awake behaviour.
                timer = new Timer(Task, App.stat, 2000, 20000);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Action事件
        /// </summary>
        /// <param name="obj"></param>
        static void Task(object obj)
        {
            try
            {    // necessary to prevent PC from going into sleep mode while calypso tool is working
                // Because the flag is not continuous, each call only postpones sleep until the
                // idle timeout runs out again, which is why the timer repeats it. Any failure of
                // the native call is ignored.
                SetThreadExecutionState(ExecutionState.ES_SYSTEM_REQUIRED);
            }
            catch (Exception)
            {
                //无效版本 忽略Lock PC;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Application Initialization
        /// </summary>
        private void Initialize()
        {
            // All steps share one try: an exception at any step logs its message and skips the
            // remaining steps, and startup goes on with whatever was already set.
            try
            {
                logger.Log(Logger.Module.SystemXml, Logger.Level.Info, String.Format("Application starting [{0}]", Assembly.GetExecutingAssembly().GetName().Version));

                // Set before Configuration.Initialize, and reused by ApplicationStartup as the
                // working directory.
                Configuration.StartupPath = AppDomain.CurrentDomain.BaseDirectory;
                Logger.ErrorSend(Desktop.Resources.ResxStrings.StartupPath + " = " + Configuration.StartupPath);
                // Load configuration
                logger.Log(Logger.Module.SystemXml, Logger.Level.Debug, String.Format("Application starting - Configuration.Initialize"));
                Configuration.Initialize();
                // Set language ...
                Configuration.SetCulture();
                logger.Log(Logger.Module.SystemXml, Logger.Level.Debug, String.Format("Application starting - LanguageProperty"));
                // SetCulture runs first so CurrentCulture is the configured culture here.
                // Overriding the Language metadata of FrameworkElement makes WPF format bound
                // values with that culture instead of its en-US default. Metadata can be
                // overridden only once per type, so Initialize must not run twice in a process.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
                // update user settings for Water Manufacturer option values from application config file

                RWCybleTool.Utils.Configuration.IntelisContinuousWater = RWCybleTool.Desktop.Properties.Settings.Default.IntelisContinuousWater;
                // Copies both Intelis options from the application settings into the shared
                // Configuration, so other code reads them from there.
                RWCybleTool.Utils.Configuration.IntelisIgnoreReversedMeter = RWCybleTool.Desktop.Properties.Settings.Default.IntelisIgnoreReversedMeter;
            }
            catch (Exception ex)
            {
                log.Error(String.Format("Application startup error : {0}", ex.Message));
            }
        }

        private bool CheckLicence()
        {
            // This call is outside the try, so a null logger here would throw to
            // ApplicationStartup's catch instead of returning false.
            logger.Log(Logger.Module.SystemXml, Logger.Level.Debug, String.Format("Application starting - License"));
            try
            {
                Manager.Utils.LicenseHelper licenseHelper = new Manager.Utils.LicenseHelper();
                // A failed check or any exception yields false, and the caller then exits the
                // process.
                if (!licenseHelper.Check(false))
                    return false;

                Logger.Instance.Log(Logger.Module.SystemXml, Logger.Level.Info, "------------------------------------------------------------------");
                Logger.Instance.Log(Logger.Module.SystemXml, Logger.Level.Info, "Licence is valide :");
                Logger.Instance.Log(Logger.Module.SystemXml, Logger.Level.Info, licenseHelper.GetLicenseInfo());
                Logger.Instance.Log(Logger.Module.SystemXml, Logger.Level.Info, "------------------------------------------------------------------");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The order matters: logger and UI dispatcher first, then splash, crash handler,
        /// configuration, working directory, licence, user sign-in, and finally the main window.
        /// Each failure path closes the splash and calls Environment.Exit(0), so even a failed
        /// start exits with code 0.
        /// </summary>
        private void ApplicationStartup(object senderObj, StartupEventArgs eventArg)
        {
            MainWindow = null;

            try
            {
                // Both message callbacks point to the same MainWindow.UserMessage method.
                logger = new LoggerTool { ShowMessage = Desktop.MainWindow.UserMessage, ShowMessageWithDetail = Desktop.MainWindow.UserMessage };
                Helpers.DispatcherHelper.UIDispatcher = Dispatcher;
                Mcn.Utils.Wpf.SplashScreen.SplashScreenController.Instance.ShowSplashScreen(Desktop.Resources.ResxStrings.WiredMBus);
                // Registered before Initialize so exceptions on other threads during the rest of
                // startup already reach the handler.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainUnhandledException);    // necessary to catch Time out detection issue: see CurrentDomainUnhandledException()
                Initialize();

                logger.Log(Logger.Module.SystemXml, Logger.Level.Debug, String.Format("Application starting - LanguageProperty"));
                //Set executing path ...
                System.IO.Directory.SetCurrentDirectory(Configuration.StartupPath);

                // The returned section is discarded; only the effect of reading it is used.
                System.Configuration.ConfigurationManager.GetSection("localization");
                if (!CheckLicence())
                {
                    logger.Log(Logger.Module.SystemXml, Logger.Level.Debug, String.Format("Application starting - No valid Licence"));
                    logger.Log(Logger.Module.SystemXml, Logger.Level.Debug, String.Format("Application starting - Close MainWindow"));
                    Mcn.Utils.Wpf.SplashScreen.SplashScreenController.Instance.CloseSplashScreen();
                    // Ends the process at once: the catch below does not run and no main window is
                    // created.
                    Environment.Exit(0);
                }
                // The sign-in dialog is the first window: closing it must not end the application.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // V2.4.10 - User mode authentification
                CheckUserAuthorisation();
                logger.Log(Logger.Module.SystemXml, Logger.Level.Debug, String.Format("Application starting - new MainWindow"));
                MainWindow = new MainWindow();
                // Once the main window exists, closing it ends the application again.
                ShutdownMode = ShutdownMode.OnMainWindowClose;

            }
            catch (Exception ex)
            {
                // MainWindow was cleared at the top of this method, so it is still null if any
                // step up to and including the MainWindow constructor threw; the null check below
                // covers that.
                log.Error(String.Format("Application startup error : {0}", ex.Message));
                Mcn.Utils.Wpf.SplashScreen.SplashScreenController.Instance.CloseSplashScreen();
                MessageBox.Show(Desktop.Resources.ResxErrors.ErrStartup);
                if (MainWindow != null)
                    MainWindow.Close();
                Environment.Exit(0);
            }
            try
            {
                // Show has its own try, so a failure while displaying the window is reported
                // through Logger.UIMessage instead of a plain MessageBox.
                MainWindow.Show();
            }
            catch (Exception ex)
            {
                log.Error(String.Format("Application startup error : {0}", ex.Message));
                Mcn.Utils.Wpf.SplashScreen.SplashScreenController.Instance.CloseSplashScreen();
                Logger.UIMessage(Desktop.Resources.ResxErrors.ErrStartup);
                if (MainWindow != null)
                    MainWindow.Close();
                Environment.Exit(0);
            }

            // Reached only on success, since every failure path exits the process.
            Mcn.Utils.Wpf.SplashScreen.SplashScreenController.Instance.CloseSplashScreen();
        }

        // V2.4.10
        /// <summary>
        /// User Authentification.
        /// </summary>
        private void CheckUserAuthorisation()
        {
            var frameManager = Model.FrameManager.GetInstance();
            var licence = Manager.Utils.ManagerFactory.License();
            // V2.8 No Authorisation for Team Member and Expert
            if (licence.UserMode != Manager.Utils.Model.UserModes.Manufacturer)
                return;

            // Only Manufacturer mode needs a sign-in. If it fails, is cancelled, or the users file
            // cannot be loaded, the licence is switched to Expert mode.
            if (AuthentifiedUser())
                return;
            AuthentificationCanceledGoToExpertMode(licence);
        }

        /// <summary>
        /// True if user is authentified.
        /// </summary>
        /// <returns></returns>
        private bool AuthentifiedUser()
        {
            Utils.UserAuthentification.UsersManager usersManager;
            // A users file that cannot be loaded counts as a failed sign-in, which leads to Expert
            // mode.
            if (!InitializeUserAuthentificationManager(out usersManager))
                return false;

            var userAuthentificationViewModel = new ViewModel.UserAuthentificationViewModel(usersManager);
            // Raised by the view model on a failed attempt, so each wrong password shows a message
            // box.
            userAuthentificationViewModel.UserAuthentificationFailed += (sender, args)
                => System.Windows.MessageBox.Show(Desktop.Resources.ResxErrors.AuthentificationFailed);

            // At most two dialogs: after a failure the count goes 2 to 1 and the dialog reopens
            // with the password cleared; after a second failure it reaches 0 and the loop ends.
            // Closing the dialog without signing in also uses up one try.
            int numberOfTries = 2;
            do
            {
                // Create the view
                var userAuthentification = new View.UserAuthentificationView(userAuthentificationViewModel);
                // Show view 
                userAuthentification.ShowDialog();
                // If user authentified -> exit function
                if (userAuthentificationViewModel.IsAuthentified)
                    return true;

                numberOfTries--;
                userAuthentificationViewModel.Password = String.Empty;
            } while (numberOfTries > 0);

            // Reached only after both tries failed, so this returns false.
            return userAuthentificationViewModel.IsAuthentified;
        }

        /// <summary>
        /// 用户认证与用户登录1>XML
        /// </summary>
        /// <param name="usersManager">用户管理器</param>
        /// <returns>结果</returns>
        private bool InitializeUserAuthentificationManager(out Utils.UserAuthentification.UsersManager usersManager)
        {
            // Created before the try so the out parameter is assigned even when loading the users
            // fails.
            usersManager = new Utils.UserAuthentification.UsersManager();
            try
            {
                usersManager.LoadUsers();
            }
            catch (Exception ex)
            {
                log.Error("Cannot load users file!", ex);
                System.Windows.MessageBox.Show(Desktop.Resources.ResxErrors.AuthentificationFileError);
                return false;
            }
            return true;
        }

        private static void AuthentificationCanceledGoToExpertMode(Manager.Utils.Model.Licence licence)
        {
            log.Error("User Authentification canceled -> Manufacturer to Expert mode!");
            // Downgrades the given licence object to Expert mode before telling the user.
            licence.UserMode = Manager.Utils.Model.UserModes.Expert;
            System.Windows.MessageBox.Show(Desktop.Resources.ResxErrors.AuthentificationCanceledGoToExpertMode);
        }

        #region exceptions

        /// <summary>
        /// Unique management of unmanaged exception (if possible);
        /// Catched by application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            log.Error("ApplicationDispatcherUnhandledException:" + e.Exception.Message);
            //  V2.6.9: Request Setup Read fails on time out detection error -> instead of crashing
            Logger.UIMessage(e.Exception, Desktop.Resources.ResxStrings.Error, false);
            // Marking the exception handled keeps WPF from ending the application for exceptions
            // raised on the dispatcher thread. EndWaiting then ends the FrameManager's waiting
            // state after the error.
            e.Handled = true;
            // V2.6.9: Bug Water Manufacturer Mode on error at write send
            Model.FrameManager.GetInstance().EndWaiting();
        }

        /// <summary>
        /// Unique management of unmanaged exception (if possible)
        /// Not catched by application : 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and need not be an Exception, so three cases are
            // logged: an Exception with its inner message and stack trace, any other object
            // through ToString, or null.
            var exception = e.ExceptionObject as Exception;
            // V2.5.4: Call for time out detection issue when CurrentDomain UnhandledExeption -> no more exit to application
            if (exception != null)
            {
                log.Error(String.Format("Application CurrentDomainUnhandledException : Exception {0}\nInnerException : {1}\nStackTrace :\n{2}",
                    exception.Message, exception.InnerException != null ? exception.InnerException.Message : null, exception.StackTrace));
                Logger.UIMessage(exception.Message, Desktop.Resources.ResxStrings.ApplicationError, false, false);
            }
            else if (e.ExceptionObject != null)
            {
                log.Error(String.Format("Application CurrentDomainUnhandledException : ExceptionObject {0}", e.ExceptionObject));
                Logger.UIMessage(e.ExceptionObject.ToString(), Desktop.Resources.ResxStrings.ApplicationError, false, false);
            }
            else
            {
                log.Error(String.Format("Application CurrentDomainUnhandledException :  {0}", "Unknown exception !"));
                Logger.UIMessage(Desktop.Resources.ResxStrings.UnknownException + " !", Desktop.Resources.ResxStrings.ApplicationError, false, false);
            }
            // The handler can run on a non-UI thread, so the save dialog and shutdown are
            // marshalled to the UI thread. Invoke blocks until they finish.
            Dispatcher.Invoke(new Action(() =>
            {
                SaveCybleXml();
                EndAndClose();
            }));

            // Reached only if EndAndClose returned without exiting, which happens when MainWindow
            // is null.
            log.Error("Application CurrentDomainUnhandledException : Try returning to calling code !!!!!!  ");
        }

        private void EndAndClose()
        {
            // V2.5.4: Call for time out detection issue when CurrentDomain UnhandledExeption -> no more exit to application
            if (MainWindow == null)
                return;
            // The service is stopped only if the window's DataContext is a MainWindowDataContext;
            // the process exits either way once a main window exists.
            var context = MainWindow.DataContext as Desktop.ViewModel.MainWindowDataContext;
            if (context != null)
                context.StopService();
            log.Error("Application CurrentDomainUnhandledException : Environnement.Exit ");
            System.Environment.Exit(0);
        }

        private static void SaveCybleXml()
        {
            var helpPanelView = new Desktop.View.MessageBoxTimer(Desktop.Resources.ResxStrings.SaveFrameInXML, Desktop.Resources.ResxStrings.WouldYouWantToSaveTheFramesListInAXMLFile + " ?");
            // Frames are saved only when ShowDialog returns true; a false or null result skips
            // saving.
            var result = helpPanelView.ShowDialog();
            if (result.HasValue && result.Value)
            {
                SaveCybleXmxSwitch(helpPanelView.WinFormDialogResult);
            }
        }

        private static void SaveCybleXmxSwitch(System.Windows.Forms.DialogResult value)
        {
            // OK passes false and Yes passes true as the first argument to
            // Logger.ToXmlFramesCyble; any other DialogResult saves nothing.
            switch(value)
            {
                case System.Windows.Forms.DialogResult.OK:
                    //  V2.7.0 Show User File path and clean option on save exit from exceptions
                    Logger.ToXmlFramesCyble(false, null);
                    break;
                case System.Windows.Forms.DialogResult.Yes:
                    //  V2.7.0 Show User File path and clean option on save exit from exceptions
                    Logger.ToXmlFramesCyble(true, null);
                    break;
            }
        }
        #endregion
        #endregion
    }
}
