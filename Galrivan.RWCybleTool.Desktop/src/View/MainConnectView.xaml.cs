/*
 * Opens file pickers when the connect view model asks for a key, UPK or mapping-id file, and
 * stores the chosen path back on the model's Security section. It also pushes connector type
 * changes into the model's settings. The model raises events; each handler marshals to the UI
 * thread with Dispatcher.Invoke. A wrapper then catches and logs any exception around a method
 * that builds the filter, shows the dialog and writes the selection. If the DataContext set by the
 * XAML is not a ConnectDataContext, no handler is attached and the view does nothing.
 */
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Desktop.ViewModel.Connect;
using Galrivan.RWCybleTool.Manager.Utils.Security;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Microsoft.Win32;
using System;
using System.Windows.Controls;
using Logger = Galrivan.RWCybleTool.Utils.Logger;

namespace Galrivan.RWCybleTool.Desktop.View
{
    /// <summary>
    /// Interaction logic for MainConnectView.xaml
    /// </summary>
    public partial class MainConnectView
    {
        private delegate void GetOwnerMethod();

        private readonly ConnectDataContext context;

        public MainConnectView()
        {
            InitializeComponent();

            // The DataContext comes from the XAML, so it can only be read after
            // InitializeComponent has run.
            context = DataContext as ConnectDataContext;

            if (context == null)
                return;

            context.Security.KeyFileDialogToDisplay += ContextKeyFileDialogToDisplay;
            context.Security.KeyUpkFileDialogToDisplay += ContextKeyUpkFileDialogToDisplay;
            context.Security.KeyMappingIdFileDialogToDisplay += ContextKeyMappingIdFileDialogToDisplay;
            context.Method.ConnectorTypeChanged += MethodOnConnectorTypeChanged;
        }

        private void MethodOnConnectorTypeChanged(object sender, EventArgs eventArgs)
        {
            // Converts the selected connector text back to a ConfigConnectorType, so the settings
            // section stays in line with the method section's choice.
            ConfigConnectorType selectedConnectorType = EnumDescriptor.Parser(ConfigConnectorType.Repeater, context.Method.ConnectorTypes.Value);
            context.Settings.UpdateConnector(selectedConnectorType);
        }

        private void ContextKeyFileDialogToDisplay(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the dialog synchronously on the UI thread, so the model may
            // raise the event from any thread and the selection is stored before the handler
            // returns.
            Dispatcher.Invoke(new GetOwnerMethod(GetKeyFileOwner));
        }

        private void ContextKeyUpkFileDialogToDisplay(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new GetOwnerMethod(GetKeyUpkFileOwner));
        }

        private void ContextKeyMappingIdFileDialogToDisplay(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new GetOwnerMethod(GetKeyMappingIdFileOwner));
        }

        private void GetKeyFileOwner()
        {
            try
            {
                // Exceptions are caught and logged here, so a failing dialog never reaches the
                // code that raised the event.
                GetKeyFileOwnerDeep();
            }
            catch (Exception ex)
            {
                Log(Logger.Level.ERROR, $"GetKeyFileOwner : {ex.Message}");
            }
        }

        private string FilterPgp(bool last = false)
        {
            // Each filter helper returns one "label|pattern" pair and adds a trailing "|" unless
            // it is the last one. Concatenating helpers therefore builds a valid dialog filter.
            // Example: FilterAsc() + FilterUpk(true) gives "{KEYFiles} (*.asc)|*.asc|{UpkFiles}
            // (*.upk)|*.upk".
            return $"{ResxStrings.PGPFiles} (*.gpg)|*.gpg{(last ? string.Empty : "|")}";
        }

        private string FilterXml(bool last = false)
        {
            return $"{ResxStrings.XMLFiles} (*.xml)|*.xml{(last ? string.Empty : "|")}";
        }

        private string FilterSktf(bool last = false)
        {
            return $"{ResxStrings.SKTFFiles} (*.sktf)|*.sktf{(last ? string.Empty : "|")}";
        }

        private string FilterTxt(bool last = false)
        {
            return $"{ResxStrings.TXTFiles} (*.txt)|*.txt{(last ? string.Empty : "|")}";
        }

        private string FilterAsc(bool last = false)
        {
            return $"{ResxStrings.KEYFiles} (*.asc)|*.asc{(last ? string.Empty : "|")}";
        }

        private string FilterUpk(bool last = false)
        {
            return $"{ResxStrings.UpkFiles} (*.upk)|*.upk{(last ? string.Empty : "|")}";
        }

        private void GetKeyFileOwnerDeep()
        {
            string filter;
            // The crypto type sets only the order of the entries, and the first entry is the one
            // preselected in the dialog. AES and IP start with .gpg, SECURIDIAN with .sktf, and
            // any other type with .xml.
            if (context.Security.CurrentCryptoType == CryptoFileType.AES)
                filter = FilterPgp() + FilterSktf() + FilterXml() + FilterTxt(true);
            else if (context.Security.CurrentCryptoType == CryptoFileType.IP)
                filter = FilterPgp() + FilterSktf() + FilterXml() + FilterTxt(true);
            else if (context.Security.CurrentCryptoType == CryptoFileType.SECURIDIAN)
                filter = FilterSktf() + FilterXml() + FilterTxt() + FilterPgp(true);
            else
                filter = FilterXml() + FilterTxt() + FilterSktf() + FilterPgp(true);

            var open = new OpenFileDialog
            {
                Title = $"{ResxStrings.SelectKeyFile}.",
                Filter = filter,
                InitialDirectory = Configuration.KeysDirectory
            };

            // ShowDialog returns a nullable bool. Null or false means the user cancelled, and the
            // previous selection is kept.
            bool? dialogResult = open.ShowDialog();
            if (dialogResult == null || dialogResult == false)
                return;

            context.Security.KeyFileSelected = open.FileName;
        }

        private void GetKeyUpkFileOwner()
        {
            try
            {
                GetKeyUpkFileOwnerDeep();
            }
            catch (Exception ex)
            {
                Log(Logger.Level.ERROR, $"GetUpkFileOwner : {ex.Message}");
            }
        }

        private void GetKeyUpkFileOwnerDeep()
        {
            string filter = string.Empty;
            if (context.Security.CurrentCryptoType == CryptoFileType.IP)
                filter = FilterAsc() + FilterUpk(true);
            else
                filter = FilterUpk() + FilterAsc(true);
            // Unlike the key file dialog, which opens in the configured keys directory, the UPK
            // and mapping-id dialogs open in the model's current key directory.
            var open = new OpenFileDialog
            {
                Title = $"{ResxStrings.SelectMappingIdFile}.",
                Filter = filter,
                InitialDirectory = context.Security.CurrentKeyDirectory
            };
            bool? dialogResult = open.ShowDialog();
            if (dialogResult == null || dialogResult == false)
                return;

            context.Security.KeyUpkFileSelected = open.FileName;
        }

        private void GetKeyMappingIdFileOwner()
        {
            try
            {
                GetKeyMappingIdFileOwnerDeep();
            }
            catch (Exception ex)
            {
                Log(Logger.Level.ERROR, $"GetMappingIdFileOwner : {ex.Message}");
            }
        }

        private void GetKeyMappingIdFileOwnerDeep()
        {
            string filter = string.Empty;
            if (context.Security.CurrentCryptoType == CryptoFileType.IP)
                filter = FilterAsc() + FilterXml(true);
            else
                filter = FilterXml() + FilterAsc() + FilterTxt(true);

            var open = new OpenFileDialog
            {
                Title = $"{ResxStrings.SelectMappingIdFile}.",
                Filter = filter,
                InitialDirectory = context.Security.CurrentKeyDirectory
            };
            bool? dialogResult = open.ShowDialog();
            if (dialogResult == null || dialogResult == false)
                return;

            context.Security.KeyMappingIdFileSelected = open.FileName;
        }

        private static void Log(Logger.Level level, string msg)
        {
            // Every entry from this view is tagged with the view name and logged under the VIEW
            // module.
            Logger.Instance.Log(Logger.Module.VIEW, level, $"MainConnectView : {msg}");
        }
    }
}
