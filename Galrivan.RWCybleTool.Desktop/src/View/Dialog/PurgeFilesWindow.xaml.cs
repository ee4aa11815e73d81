namespace Galrivan.RWCybleTool.Desktop.View.Dialog
{
    using System.Windows;
    using Galrivan.ClientControl;
    using Galrivan.RWCybleTool.Desktop.ViewModel;

    /// <summary>
    /// Purge files window.
    /// </summary>
    public partial class PurgeFilesWindow : GalrivanWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PurgeFilesWindow"/> class.
        /// </summary>
        public PurgeFilesWindow()
        {
            this.InitializeComponent();
            // The view model is created after InitializeComponent, so no bindings are resolved
            // against a missing DataContext while the XAML loads.
            this.DataContext = new PurgeFilesViewModel();
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public void Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Purges all associated files.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void PurgeCmd(object sender, RoutedEventArgs e)
        {
            // The DataContext can be replaced from outside, so the cast is checked and a purge is
            // skipped when it is not a PurgeFilesViewModel.
            PurgeFilesViewModel purgeFilesViewModel = this.DataContext as PurgeFilesViewModel;
            if (purgeFilesViewModel == null)
            {
                return;
            }

            // The window stays open after purging; only Cancel or the window frame closes it.
            purgeFilesViewModel.PurgeFiles();
        }
    }
}
