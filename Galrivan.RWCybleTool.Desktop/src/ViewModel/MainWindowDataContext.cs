/*
 * Drives the main window. It builds the four views and their menu commands, swaps the view shown
 * in the window, and reacts to events from the FrameManager singleton. Events can arrive on any
 * thread, so EventReceived moves them onto the window's dispatcher; there they open a connection,
 * show a parameters-control dialog, or show and hide the waiting overlay. ConnectionStarting picks
 * the connection method from the configured connection type. Identification runs on a background
 * task through Execute, and the products view is then shown back on the UI thread. Show must be
 * given the window before any view is displayed or any event is handled, since both use it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using log4net;

using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.Mcn.Utils.Wpf;

using Galrivan.RWCybleTool.Desktop.Controls.Menu;
using Galrivan.RWCybleTool.Desktop.Helpers;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Desktop.View;
using Galrivan.RWCybleTool.Desktop.View.Dialog;
using Galrivan.RWCybleTool.Desktop.View.ProductsViews;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.MBusWiredManager.Products.Helpers;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Exceptions;
using System.Windows.Controls;
using System.Threading.Tasks;
using MenuItem = Galrivan.RWCybleTool.Desktop.Controls.Menu.MenuItem;
using Alarm = Galrivan.RWCybleTool.Utils.Alarm;

namespace Galrivan.RWCybleTool.Desktop.ViewModel
{
    class MainWindowDataContext 
    {
        public ViewElement<Boolean> DisplayEnhancedTab {  get; set; }
        public UICommand ConnectCommand { get; private set; }
        public UICommand ProductsCommand { get; private set; }
        public UICommand ParametersCommand { get; private set; }
        public UICommand AboutCommand { get; private set; }
        public UICommand QuitCommand { get; private set; }

        public List<MenuItem> MenuList { get; private set; }

        /// <summary>
        /// While true, EndWaiting leaves the overlay visible and StartWaiting keeps it disabled, so
        /// only UnlockWaitingMessage can hide it.
        /// </summary>
        private Boolean loadingMessageLocked = false;
        private readonly MainConnectView connect;
        private readonly MainProductsView products;
        private readonly MainParametersView parameters;
        private readonly MainAboutView about;
        /// <summary>
        /// Set only by Show; DisplayView, the waiting overlay and event handling all dereference
        /// it.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// The view now in the window; null until the first DisplayView call.
        /// </summary>
        private UserControl currentControl;
        private delegate void Cmd();
        private readonly FrameManager manager;
        private static readonly ILog log = LogManager.GetLogger(typeof(MainWindowDataContext));

        public MainWindowDataContext()
        {
            try
            {
                manager = FrameManager.GetInstance();
            }
            catch (Exception)
            {
                // If the frame manager cannot be obtained, the process exits with code 0 before
                // any view is built.
                Environment.Exit(0);
            }

            // Each view is named with the same resource string as its menu item label, and
            // DisplayView passes that name to menu.ActiveMenu.
            connect = new MainConnectView { Name = ResxStrings.Connect };
            products = new MainProductsView { Name = ResxStrings.Products };
            parameters = new MainParametersView { Name = ResxStrings.Parameters };
            about = new MainAboutView { Name = ResxStrings.About };

            ConnectCommand = new UICommand(arg => DisplayView(connect));
            ProductsCommand = new UICommand(arg => DisplayView(products));
            ParametersCommand = new UICommand(arg => DisplayView(parameters));
            AboutCommand = new UICommand(arg => DisplayView(about));
            QuitCommand = new UICommand(arg => Quit());

            // The four view entries take a ControlTemplate looked up in application resources and
            // true, while Quit takes an image file name and false; FindResource throws if a key is
            // missing.
            MenuList = new List<MenuItem>{ 
                new MenuItem(ResxStrings.Connect, (ControlTemplate)Application.Current.FindResource("ImageUpdateVersionTemplate"), ConnectCommand, true),
                new MenuItem(ResxStrings.Products, (ControlTemplate)Application.Current.FindResource("ImageDataTemplate"), ProductsCommand, true),
                new MenuItem(ResxStrings.Parameters, (ControlTemplate)Application.Current.FindResource("ImagePreferenceTemplate"), ParametersCommand, true),
                new MenuItem(ResxStrings.About, (ControlTemplate)Application.Current.FindResource("ImageAboutTemplate"), AboutCommand, true),
                new MenuItem(ResxStrings.Quit, "Quit.png", QuitCommand, false)
            };
            // AppErrorLog is registered before the start message is sent through ErrorSend, and
            // only then is this object added as a listener on the manager.
            Logger.AddErrorLisner(AppErrorLog);
            Logger.ErrorSend(ResxStrings.ApplicationStarted);
            manager.AddListener(EventReceived);
        }

        private void Quit()
        {
            mainWindow.Close();
        }

        public Boolean Close()
        {
            // Si on quitte la vue des produits, sauvegarder le contenu affiché
            IVerifyingView verifyingView = currentControl as IVerifyingView;
            verifyingView?.CanQuitView();

            // Returns true only when the user answers Yes, and only then is the service stopped; a
            // No leaves the listener and service running.
            Boolean ret = ConfirmationWindow.Show(ResxStrings.Quit, ResxStrings.QuitMessage) == MessageBoxResult.Yes;

            if (ret)
                StopService();

            return ret;
        }

        public void Show(MainWindow window)
        {
            mainWindow = window;
            DisplayView(connect);
        }

        private void DisplayView(UserControl control)
        {
            // Selecting the view already shown does nothing.
            if (Equals(currentControl, control)) return;

            // A verifying view can refuse to be left; the menu is then pointed back at the current
            // view's name and the requested view is not shown.
            if (currentControl is IVerifyingView && !((IVerifyingView)currentControl).CanQuitView())
            {
                mainWindow.menu.ActiveMenu(currentControl.Name);
                return;
            }

            currentControl = control;

            // The container holds a single child: it is cleared, the view is stretched and given a
            // fixed 850 by 485 size, then added.
            mainWindow.mainControl.Children.Clear();
            control.VerticalAlignment = VerticalAlignment.Stretch;
            control.HorizontalAlignment = HorizontalAlignment.Stretch;
            control.VerticalContentAlignment = VerticalAlignment.Stretch;
            control.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            control.Width = 850;
            control.Height = 485;
            mainWindow.mainControl.Children.Add(control);
            mainWindow.menu.ActiveMenu(control.Name);
        }

        internal void StopService()
        {
            if (manager != null)
            {
                // The listener is removed before the service stops; ToXmlFramesCyble runs even
                // when manager is null.
                manager.RemoveListener(EventReceived);
                manager.StopService();
            }

            Logger.ToXmlFramesCyble(true);
        }

        private void AppErrorLog(string msg)
        {
            log.Error(msg);
            try
            {
                // Any exception from the parameters view is swallowed, so reporting an error never
                // raises another one here.
                parameters?.CurrentLogs(msg);
            }
            catch (Exception) { }
        }

        private void EventReceived(EventArgs evt)
        {
            // Handler calls can come from worker threads; Invoke runs the handler on the UI thread
            // and blocks the caller until it finishes.
            if (mainWindow.Dispatcher.CheckAccess())
                EventReceivedThread(evt);
            else
                mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { EventReceivedThread(evt); }));
        }

        private void EventReceivedThread(EventArgs evt)
        {
            // Event types are checked in order; each handled type returns, and an unknown type
            // falls through with no effect.
            if (evt is EventConnection)
            {
                ConnectionStarting();
                return;
            }

            if (evt is EventParametersControl)
            {
                var param = evt as EventParametersControl;
                // The cursor is reset before the modal dialog, since ShowDialog blocks this
                // handler, and through Invoke the raising thread, until the dialog closes.
                Mouse.OverrideCursor = Cursors.Arrow;
                var window = new ParametersControlWindow(param.Miu, param.ErrorList);
                window.ShowDialog();
                return;
            }

            if (evt is EventWaiting)
            {
                var wait = evt as EventWaiting;
                if (wait.Enabled)
                {
                    StartWaiting(wait.Message, wait.CanCancel);
                }
                else
                {
                    EndWaiting();
                }
                return;
            }

            if (evt is EventLockWaiting)
            {
                var waitingEvent = evt as EventLockWaiting;
                if (waitingEvent.Locked)
                {
                    LockWaitingMessage();
                }
                else
                {
                    UnlockWaitingMessage();
                }
            }
        }

        public void ConnectionStarting()
        {
            // A connection type outside these four cases starts nothing.
            switch (Configuration.ConnectionType)
            {
                case Alarm.ConfigConnectionType.PointToPoint:
                    ConnectionBroadcast(Configuration.ConnectorType);
                    break;
                case Alarm.ConfigConnectionType.PrimaryAddress:
                    ConnectionPrimaryAddress();
                    break;
                case Alarm.ConfigConnectionType.SecondaryAddress:
                    ConnectionSecondaryAddress();
                    break;
                case Alarm.ConfigConnectionType.Scanning:
                    ConnectionScanning();
                    break;
            }
        }

        private void StartWaiting(string message = null, Boolean canCancel = false)
        {
            // The overlay is enabled only when canCancel is true and the message is not locked;
            // called with no arguments it shows an empty, disabled overlay.
            DispatcherHelper.Dispatch(() =>
            {
                mainWindow.waitingView.Message = message;
                mainWindow.waitingView.Visibility = Visibility.Visible;
                mainWindow.waitingView.IsEnabled = canCancel && !loadingMessageLocked;
            });
        }

        private void LockWaitingMessage()
        {
            loadingMessageLocked = true;
        }

        private void UnlockWaitingMessage()
        {
            loadingMessageLocked = false;
            EndWaiting();
        }

        private void EndWaiting()
        {
            // A locked message stays on screen; UnlockWaitingMessage clears the lock first, so its
            // own call gets past this check.
            if (loadingMessageLocked)
                return;

            DispatcherHelper.Dispatch(
                () =>
                    {
                        mainWindow.waitingView.Visibility = Visibility.Collapsed;
                        // The cancel button is re-enabled for the next waiting period.
                        mainWindow.waitingView.cancel.IsEnabled = true;
                    });
        }

        /// <summary>
        /// Applies the configured culture on this worker thread, then runs cmd. Any failure ends
        /// the waiting overlay, shows a UI message and logs it: an IOException gets the COM-port
        /// message, an ApplicationException its own text, anything else the generic unknown-error
        /// message.
        /// </summary>
        private void ExecuteThreaded(Cmd cmd)
        {
            try
            {
                Configuration.SetCulture();
                cmd();
            }
            catch (System.IO.IOException ioE)
            {
                EndWaiting();
                Logger.UIMessage(ResxStrings.ComNotOkMessage + " " + ResxStrings.ConnectMethodUnvailableComPort);
                Log(Logger.Level.error, $"Execute exception {ioE.Message}");
            }
            catch (ApplicationException appE)
            {
                EndWaiting();
                Logger.UIMessage(appE.Message);
                Log(Logger.Level.error, $"Execute exception {appE.Message}");
            }
            catch (Exception ex)
            {
                EndWaiting();
                Logger.UIMessage(UtilsFactory.ErrorManager().Message(ErrorLevel.unknown));
                Log(Logger.Level.error, $"Execute exception {ex.Message}");
            }
        }

        private void Execute(Cmd cmd)
        {
            // Returns at once; the command runs on a thread-pool task, and ExecuteThreaded catches
            // every exception thrown by it.
            Task.Factory.StartNew(() => { ExecuteThreaded(cmd); });
        }

        private void DisplayProductView()
        {
            var manager = Model.FrameManager.GetInstance();
            // Runs on the worker thread after identification. If the identified device version
            // cannot be managed, EventWaiting(false) is sent so the overlay closes through
            // EventReceived; otherwise the products view is shown through the dispatcher.
            var managed = CybleMappingHelper.CanManageVersion(CybleManager.GetCyble(manager.CurrentMiu), true);

            if (!managed)
            {
                manager.SendEvent(new EventWaiting(false));
                return;
            }

            mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                DisplayView(products);
            }));
        }

        /// <summary>
        /// The default of -1 is what a non-optical point-to-point connection passes.
        /// </summary>
        private void IdentifyThread(int address = -1)
        {
            var manager = Model.FrameManager.GetInstance();
            manager.Identify(address);
            DisplayProductView();
        }

        private void IdentifySecondaryThread()
        {
            var manager = Model.FrameManager.GetInstance();
            manager.IdentifySecondary();
            DisplayProductView();
        }

        private void ConnectionBroadcast(Alarm.ConfigConnectorType type)
        {
            products.MultiCyble = false;
            // Any connector type other than Optical passes -1.
            var address = type == Alarm.ConfigConnectorType.Optical ? 254 : -1;

            //Idenitfication optique, fixer l'adresse à l'adresse maxi soit 254
            Execute(() => { IdentifyThread(address); });
        }

        private void ConnectionPrimaryAddress()
        {
            // Single-device connections clear MultiCyble; the waiting message is shown on the UI
            // thread before the identification task starts.
            products.MultiCyble = false;
            StartWaiting(ResxStrings.WaitingMessage);
            Execute(() => { IdentifyThread(Configuration.PrimaryAddress); });
        }

        private void ConnectionSecondaryAddress()
        {
            products.MultiCyble = false;
            StartWaiting(ResxStrings.WaitingMessage);
            Execute(IdentifySecondaryThread);
        }

        public void ConnectionScanning()
        {
            //filaire et primaire et secondaire ( le plus long.. ) message particulier
            FrameManager eventManager = Model.FrameManager.GetInstance();
            // The products view is put in multi-device mode with a return to its list, and the
            // manager is prepared before the view is shown.
            products.MultiCyble = true;
            products.BackToList = true;
            eventManager.PrepareToScanning();
            // The products view is shown before scanning starts, so results can fill its list;
            // Scanning returns at once and ends the waiting itself when the scan is over.
            DisplayView(products);
            StartWaiting(ResxStrings.ScanningMessage, true);
            // ln is true only for primary-address scanning mode; with ScanAllPorts the range
            // passed is 0 to 250, otherwise the configured from and to values.
            bool ln = Configuration.ScanningMode == Alarm.ConfigScanningMode.PrimaryAddress;
            if (Configuration.ScanAllPorts)
            {
                eventManager.Scanning(ln, 0, 250);
            }
            else
            {
                eventManager.Scanning(ln, Configuration.ScanFromPort, Configuration.ScanToPort);
            }
        }

        /// <summary>
        /// Messages are tagged with the viewModel module and a class prefix; nothing is logged when
        /// Logger.Instance is null.
        /// </summary>
        private static void Log(Logger.Level level, string msg)
        {
            Logger instance = Logger.Instance;
            instance?.Log(Logger.Module.viewModel, level, $"MainwindowDataContext {msg}");
        }
    }
}
