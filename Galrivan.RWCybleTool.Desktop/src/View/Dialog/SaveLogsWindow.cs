/*
 * Modal dialog that asks for a log file name. Result starts as Cancel and is set by the Save or
 * Cancel handler just before closing; the ShowDialog wrapper then copies the text box into the
 * fileName field only when Result is OK. The save button follows whether the text box is empty,
 * not CanSave.
 */
namespace Galrivan.RWCybleTool.Desktop.View.Dialog
{
    using Galrivan.ClientControl;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Interaction logic for SaveLogsWindow.xaml
    /// </summary>
    public partial class SaveLogsWindow : GalrivanWindow, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private const string FILE_NAME_KEY = "FileName";

        private const string CAN_SAVE_KEY = "CanSave";

        public bool CanSave
        {
            get
            {
                return !string.IsNullOrEmpty(this.FileName);
            }
        }

        private string fileName;

        public SaveLogsWindow()
            : base()
        {
            this.Result = MessageBoxResult.Cancel;
            this.InitializeComponent();
            // Matches the button to whatever text the box holds after the markup loads.
            this.saveButton.IsEnabled = !string.IsNullOrEmpty(this.fileNameTextBox.Text);
        }

        /// <summary>
        /// Hides rather than overrides Window.ShowDialog, so the copy below runs only when called
        /// through a SaveLogsWindow-typed reference.
        /// </summary>
        public new bool? ShowDialog()
        {
            bool? result = base.ShowDialog();

            if (this.Result == MessageBoxResult.OK)
            {
                // Assigns the field directly, so no FileName or CanSave change notification is
                // raised.
                this.fileName = this.fileNameTextBox.Text;
            }

            return result;
        }

        /// <summary>
        /// Stays Cancel unless the save button was clicked, including when the window is closed
        /// another way.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                if (this.fileName != value)
                {
                    this.fileName = value;

                    this.FirePropertyChanged(FILE_NAME_KEY);
                    // CanSave depends on FileName, so its change is announced too.
                    this.FirePropertyChanged(CAN_SAVE_KEY);
                }
            }
        }

        public bool IsZipFile
        {
            get;
            set;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;

            this.Close();
        }

        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;

            this.Close();
        }

        private void FirePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void FileNameTextBoxTextChanged(object sender, RoutedEventArgs e)
        {
            // CanSave reads FileName, which is set only on Save, so the box text is used here.
            this.saveButton.IsEnabled = !string.IsNullOrEmpty(this.fileNameTextBox.Text);
        }
    }
}
