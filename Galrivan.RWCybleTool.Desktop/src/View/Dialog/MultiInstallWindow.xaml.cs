namespace Galrivan.RWCybleTool.Desktop.View.Dialog
{
    using System.Collections.Generic;
    using System.Windows;
    using Galrivan.ClientControl;

    /// <summary>
    /// Interaction logic for MultiInstallWindow.xaml
    /// </summary>
    public partial class MultiInstallWindow : GalrivanWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiInstallWindow"/> class.
        /// </summary>
        /// <param name="cybleList">the list of connected cyble object.</param>
        public MultiInstallWindow(List<string> cybleList)
        {
            // Result starts as Cancel so closing the window without either button is told apart
            // from Save (Yes) and Cancel (No).
            this.Result = MessageBoxResult.Cancel;
            // CurrentList must exist before InitializeComponent, because the ListView binds to it
            // by element name and is never told if the property is replaced later.
            this.CurrentList = new List<CheckedItem>();
            this.SelectedCybleList = new List<string>();
            this.InitializeComponent();
            // A null list leaves the dialog showing no items; Save then returns Yes with an empty
            // selection.
            if (cybleList == null)
            {
                return;
            }

            foreach (string item in cybleList)
            {
                this.CurrentList.Add(new CheckedItem { Description = item, Selected = false });
            }
        }

        /// <summary>
        /// Gets the current list.
        /// </summary>
        public List<CheckedItem> CurrentList { get; private set; }

        /// <summary>
        /// Gets the list of selected cyble objects.
        /// </summary>
        public List<string> SelectedCybleList { get; private set; }

        /// <summary>
        /// Gets the result of the dialog.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// Handler for clicking the cancel button.
        /// </summary>
        /// <param name="sender">object element</param>
        /// <param name="e">the click event</param>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Clearing the selection here means a caller reading SelectedCybleList after No always
            // gets an empty list.
            this.SelectedCybleList.Clear();
            this.Result = MessageBoxResult.No;
            this.Close();
        }

        /// <summary>
        /// Handler for clicking the save button.
        /// </summary>
        /// <param name="sender">object element</param>
        /// <param name="e">the click event</param>
        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            // Cleared first so pressing Save again cannot append the same names twice.
            this.SelectedCybleList.Clear();
            this.Result = MessageBoxResult.Yes;
            foreach (CheckedItem item in this.CurrentList)
            {
                // Only checked rows are kept, in list order; duplicate names in the input come out
                // duplicated.
                if (!item.Selected) continue;
                this.SelectedCybleList.Add(item.Description);
            }

            this.Close();
        }

        /// <summary>
        /// Checked item class.
        /// </summary>
        public class CheckedItem
        {
            /// <summary>
            /// Gets or sets a value indicating whether this instance is selected.
            /// </summary>
            public bool Selected { get; set; }

            /// <summary>
            /// Gets or sets the description.
            /// </summary>
            public string Description { get; set; }
        }
    }
}
