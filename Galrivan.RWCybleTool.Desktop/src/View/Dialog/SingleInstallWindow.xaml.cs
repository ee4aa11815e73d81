namespace Galrivan.RWCybleTool.Desktop.View.Dialog
{
    using System.Windows;
    using Galrivan.ClientControl;

    /// <summary>
    /// Interaction logic for SingleInstallWindow.xaml
    /// </summary>
    public partial class SingleInstallWindow : GalrivanWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleInstallWindow"/> class.
        /// </summary>
        public SingleInstallWindow()
        {
            // Closing through the window frame keeps Cancel, which differs from saving with
            // neither state chosen.
            this.Result = MessageBoxResult.Cancel;
            
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the result of the dialog.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to put it in initial mode.
        /// </summary>
        public bool PutInInitialMode { get; set; }

        /// <summary>
        /// Handler for clicking the cancel button.
        /// </summary>
        /// <param name="sender">object element</param>
        /// <param name="e">the click event</param>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Handler for clicking the save button.
        /// </summary>
        /// <param name="sender">object element</param>
        /// <param name="e">the click event</param>
        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            // Yes means Installed was chosen; an unset radio group gives IsChecked null, which
            // counts as false, so Save with nothing chosen yields No, the same as choosing
            // Uninstalled.
            this.Result = this.installedCheckBox.IsChecked.GetValueOrDefault() ? MessageBoxResult.Yes : MessageBoxResult.No;
            this.Close();
        }
    }
}
