/*
 * Shows folder and file pickers for the parameters view model: the storage directory, the keys
 * directory, and copying chosen log files into a zip. It also appends timestamped messages to the
 * on-screen log box. Model events are marshalled to the UI thread, and each action runs inside a
 * wrapper that logs failures to both the UI and the logger.
 */
using Galrivan.RWCybleTool.Desktop.ViewModel.Parameters;
using System.Windows.Threading;
using System.Windows.Forms;
using System;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Utils;
using Microsoft.Win32;
using System.Windows.Controls;
using Logger = Galrivan.RWCybleTool.Utils.Logger;

namespace Galrivan.RWCybleTool.Desktop.View
{
    /// <summary>
    /// Interaction logic for MainParametersView.xaml
    /// </summary>
    public partial class MainParametersView
    {
        private delegate void GetOwnerMethod();

        private readonly ParametersDataContext context;

        public MainParametersView()
        {
            InitializeComponent();

            context = DataContext as ParametersDataContext;

            // Without a ParametersDataContext from the XAML, no dialog events are attached.
            if (context == null)
                return;

            context.DefaultKeysDirectoryDialogToDisplay += ContextOnDefaultKeysDirectoryDialogToDisplay;
            context.DefaultDirectoryDialogToDisplay += ContextDefaultDirectoryDialogToDisplay;
            context.CopyLogsDialogToDisplay += ContextCopyLogsDialogToDisplay;
        }

        private void ContextOnDefaultKeysDirectoryDialogToDisplay(object sender, EventArgs eventArgs)
        {
            // Invoke blocks until the dialog has closed and the chosen path is written to the
            // model.
            Dispatcher.Invoke(new GetOwnerMethod(GetDefaultKeysDirectoryOwner));
        }

        private void ContextDefaultDirectoryDialogToDisplay(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new GetOwnerMethod(GetDefaultDirectoryOwner));
        }

        private void ContextCopyLogsDialogToDisplay(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new GetOwnerMethod(GetCopyLogsOwner));
        }

        private void GetDefaultDirectoryOwner()
        {
            try
            {
                GetDefaultDirectoryOwnerDeep();
            }
            catch (Exception ex)
            {
                Log(Logger.Level.ERROR, $"MainParametersView -> GetDefaultDirectoryOwner : {ex.Message}");
            }
        }

        private void GetDefaultDirectoryOwnerDeep()
        {
            if (context == null)
                return;

            var dialog = new FolderBrowserDialog { SelectedPath = context.StoragePath };

            // FolderBrowserDialog comes from WinForms and returns a DialogResult, so only OK
            // applies the path.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            context.StoragePath = dialog.SelectedPath;
        }

        private void GetDefaultKeysDirectoryOwner()
        {
            try
            {
                GetDefaultKeysDirectoryOwnerDeep();
            }
            catch (Exception ex)
            {
                Log(Logger.Level.ERROR, $"MainParametersView -> GetDefaultKeysDirectoryOwner : {ex.Message}");
            }
        }

        private void GetDefaultKeysDirectoryOwnerDeep()
        {
            if (context == null)
                return;

            var dialog = new FolderBrowserDialog { SelectedPath = context.KeysDirectory };

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            context.KeysDirectory = dialog.SelectedPath;
        }

        private void GetCopyLogsOwner()
        {
            try
            {
                GetCopyLogsOwnerDeep();
            }
            catch (Exception ex)
            {
                Log(Logger.Level.ERROR, $"MainParametersView -> GetCopyLogsOwner : {ex.Message}");
            }
        }

        private void GetCopyLogsOwnerDeep()
        {
            // Zipping takes two steps: pick one or more .xml or .txt files in the storage path,
            // then pick the target folder. Cancelling either dialog, or selecting no files, stops
            // before any zip is written.
            string filter = $"{ResxStrings.XMLFiles} (*.xml)|*.xml|{ResxStrings.TXTFiles} (*.txt)|*.txt";
            var open = new Microsoft.Win32.OpenFileDialog
            {
                Title = $"{ResxStrings.SelectFilesToCopy}.",
                Filter = filter,
                InitialDirectory = Configuration.StoragePath,
                Multiselect = true
            };

            bool? dialogResult = open.ShowDialog();
            if (dialogResult == null || dialogResult == false)
                return;

            string[] sourceFilesPath = open.FileNames;

            if (sourceFilesPath.Length == 0)
                return;

            // This is the only step here that uses context, so a missing context falls back to an
            // empty starting path instead of aborting.
            var dialog = new FolderBrowserDialog { SelectedPath = context == null ? string.Empty : context.StoragePath };

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // The zip name is a logger-generated file path with ".zip" appended, combined with the
            // chosen folder.
            string dateFile = Logger.CreateDefaultXmlFilePath("File") + ".zip";

            ParametersDataContext.CopyFilesZip(System.IO.Path.Combine(dialog.SelectedPath, dateFile), sourceFilesPath);
        }

        private static void Log(Logger.Level level, string msg)
        {
            // Failures are sent to the UI message channel as well as to the log file.
            Logger.UIMessage(msg);
            Logger.Instance.Log(Logger.Module.VIEW, level, msg);
        }

        internal void CurrentLogs(string msg)
        {
            // CheckAccess is true on the text box's own thread, so the update runs directly there.
            // From any other thread it is marshalled through Invoke.
            if (currentLogs.Dispatcher.CheckAccess())
            {
                CurrentLogsUpdate(msg);
            }
            else
            {
                currentLogs.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(() => { CurrentLogsUpdate(msg); }));
            }
        }

        public void CurrentLogsUpdate(string msg)
        {
            // Prepends the new entry so the newest message appears on top. The time uses the "G"
            // format in the configured language culture. Example: "<time>-Saved\n<older entries>".
            currentLogs.Text = $"{DateTime.Now.ToString("G", Configuration.Language)}-{msg}\n{currentLogs.Text}";
        }


    }
}
