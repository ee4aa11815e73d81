/*
 * View model for a connection screen that groups three sub-contexts (Method, Settings and
 * Security) and exposes Connect, Save-as-default and Undo commands. Each command runs its body on
 * a background task through Execute, and its availability comes from predicates that read the
 * state of all three sub-contexts. The current choices are copied into the in-memory
 * configuration, and configurationModified records that they have not yet been written to the
 * file. Save-as-default writes that file and clears the flag.
 */
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Helpers;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Desktop.View.ProductsViews.Scan;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using System;
using static Galrivan.RWCybleTool.Utils.Logger;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Connect
{
    /// <summary>
    /// Connect data context
    /// </summary>
    public class ConnectDataContext
    {
#pragma warning disable SA1118 // on ne peut pas splitter une chaine constante
        #region Variables
        /// <summary>
        /// True if Default Configuration Modify but no saved.
        /// </summary>
        private bool configurationModified = false;
        #endregion

        /// <summary>
        /// Gets or sets USer Mode value.
        /// </summary>
        public ViewElement<string> LicenceUserMode { get; set; }

        /// <summary>
        /// Gets or sets User Rights value.
        /// </summary>
        public ViewElement<string> LicenceUserRights { get; set; }

        /// <summary>
        /// Gets or sets Standard value.
        /// </summary>
        public ViewElement<string> LicenceStandard { get; set; }

        /// <summary>
        /// Gets or sets Method data context.
        /// </summary>
        public MethodDataContext Method { get; set; }

        /// <summary>
        /// Gets or sets Setting data context.
        /// </summary>
        public SettingDataContext Settings { get; set; }

        /// <summary>
        /// Gets or sets Security data context.
        /// </summary>
        public SecurityDataContext Security { get; set; }

        /// <summary>
        /// Gets or sets Connection contextual button command.
        /// </summary>
        public UICommand ConnectionCmd { get; set; }

        /// <summary>
        /// Gets or sets Save contextual button command.
        /// </summary>
        public UICommand SaveAsDefaultCmd { get; set; }

        /// <summary>
        /// Gets or sets Undo contextual button command.
        /// </summary>
        public UICommand UndoCmd { get; set; }

        /// <summary>
        /// The enable predicates read Method, Settings and Security only when evaluated, so
        /// creating the commands before the sub-contexts is harmless. Settings gets this instance
        /// as its parent.
        /// </summary>
        public ConnectDataContext()
        {
            // Connect is enabled only while CanConnect holds. Save is enabled whenever the state
            // is not the default configuration.
            ConnectionCmd = new UICommand(new Action<object>((arg) => Execute(ResxStrings.Connect, new CmdVoid(ConnectionCommand))), (arg) => CanConnect());
            SaveAsDefaultCmd = new UICommand(new Action<object>((arg) => Execute(ResxStrings.Save, new CmdVoid(SaveAsDefaultCommand))), (arg) => !IsDefaultConfiguration());
            UndoCmd = new UICommand(new Action<object>((arg) => Execute(ResxStrings.Undo, new CmdVoid(UndoCommand))), (arg) => CanUndo());
            Method = new MethodDataContext();
            Method.Initialize();
            Settings = new SettingDataContext();
            Settings.Initialize(this);
            Security = new SecurityDataContext();
            Security.Initialize();
        }
#pragma warning restore SA1118
        /// <summary>
        /// Signature shared by the parameterless command bodies passed to Execute.
        /// </summary>
        internal delegate void CmdVoid();

        /// <summary>
        /// Runs a command in the background and reports its errors.
        /// </summary>
        /// <returns>An empty string.</returns>
        internal static object Execute(string name, CmdVoid cmd)
        {
            // The catch blocks see only exceptions raised while scheduling the task. An exception
            // thrown by cmd itself stays on the task and is handled by CheckExecuteError.
            try
            {
                // The continuation runs whether the command succeeds or fails, so every completion
                // passes through CheckExecuteError.
                System.Threading.Tasks.Task.Factory.StartNew(() => cmd())
#pragma warning disable SA1118 // on ne peut pas splitter une chaine  constante
                    .ContinueWith((tsk) => CheckExecuteError(tsk, name));

                // This is logged right after the task is queued, so "Executed" does not mean the
                // command has finished.
                Log(Level.Info, string.Format("GUI {0} Executed", name));
            }
            catch (System.Security.Cryptography.CryptographicException exception)
            {
                Logger.UIMessage(ResxErrors.Malformed, ResxStrings.Error + " - " + name + " ", false, false);
#pragma warning restore SA1118
                Log(Level.Error, "Connect " + name + " CryptographicException " + exception.Message);
            }
            catch (Exception e)
            {
                Logger.UIMessage(e.Message, ResxStrings.Error + " - " + name + " ", false, false);
                Log(Level.Error, "Connect " + name + " Exception " + e.Message);
                // The wait frame is closed only on this path, not in the cryptographic one above.
                FrameManager.GetInstance().EndWaiting();
            }

            // The result is always an empty string, whatever the outcome.
            return string.Empty;
        }

        private static void CheckExecuteError(System.Threading.Tasks.Task tsk, string name)
        {
            // A completed task with no exception needs no report.
            if (tsk.Exception == null)
            {
                return;
            }

            // Any task fault shows the Malformed message, whatever the exception type.
            Logger.UIMessage(ResxErrors.Malformed, ResxStrings.Error + " - " + name + " ", false, false);
        }

        #region Command Methods

        private void ConnectionCommand()
        {
            // A waiting indicator is shown before the slow work starts.
            FrameManager.GetInstance().SendEvent(new EventWaiting(true, ResxStrings.Connection + "...", false));
            // The current screen choices are copied into the configuration first, so the
            // connection that follows uses them.
            this.SaveInConfiguration();
            if (this.Settings.Connection == ConfigConnectionType.WNBiSmart)
            {
                if (ProductsListView.Instance != null)
                {
                    // This body runs on a background task, so the product list is re-initialised
                    // through the dispatcher rather than called directly.
                    DispatcherHelper.Dispatch(new Action(ProductsListView.Instance.Init));
                }
            }

            // Any existing connection is dropped before the new connection event is sent.
            FrameManager.GetInstance().Disconnect();
            FrameManager.GetInstance().SendEvent(new EventConnection());
        }

        private void SaveAsDefaultCommand()
        {
            // SaveInConfiguration sets configurationModified to true, which is cleared below once
            // the file is written.
            this.SaveInConfiguration();
            Galrivan.RWCybleTool.Utils.Configuration.SaveConfigFile();
            this.configurationModified = false;
        }

        private void UndoCommand()
        {
            // Each sub-context reverts its own values, then the reverted values are pushed back
            // into the configuration.
            this.Method.Cancel();
            this.Settings.Cancel();
            this.Security.Cancel();
            // This also sets configurationModified, which keeps Save enabled after an undo.
            this.SaveInConfiguration();
        }
        #endregion

#pragma warning disable SA1118 // on ne peut pas splitter une chaine constante
        private static void Log(Galrivan.RWCybleTool.Utils.Logger.Level level, string msg)
        {
            // Every entry is tagged with the FrameMain module and a class-name prefix.
            Galrivan.RWCybleTool.Utils.Logger.Instance.Log(Logger.Module.FrameMain, level, "ConnectDataContext " + msg);
        }
#pragma warning restore SA1118

        #region Command Predicate

        private bool CanConnect()
        {
            // Needs a non-empty COM port, a test that has not failed, and no pending security
            // error. If any one fails, Connect is disabled.
            return !string.IsNullOrEmpty(this.Method.ComPorts.Value) && !this.Method.TestIsNotOk && !this.Security.ErrorPending;
        }

        /// <summary>
        /// Gets a value indicating whether Undo option can run.
        /// </summary>
        /// <returns>A boolean value.</returns>
        private bool CanUndo()
        {
            // True as soon as any one of the three sub-contexts has something to revert.
            return this.Method.CanUndo || this.Settings.CanUndo || this.Security.CanUndo;
        }

        private bool IsDefaultConfiguration()
        {
            // Default only when all three sub-contexts report default values and nothing is left
            // unsaved. Any single difference enables Save.
            return this.Method.IsDefaultConfiguration() && this.Settings.IsDefaultConfiguration() && Security.IsDefaultConfiguration() && !this.configurationModified;
        }
        #endregion

        private void SaveInConfiguration()
        {
            Method.SaveInConfiguration();
            Settings.SaveInConfiguration();
            this.Security.SaveInConfiguration();
            // Marks the configuration as changed in memory but not yet written to the
            // configuration file.
            this.configurationModified = true;
        }
    }
}
