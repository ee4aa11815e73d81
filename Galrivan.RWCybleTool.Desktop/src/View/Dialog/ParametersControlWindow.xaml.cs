/*
 * Keeps a copy of parameter control errors and a Miu string for the window to display, and records
 * in Result how the dialog was closed.
 */
namespace Galrivan.RWCybleTool.Desktop.View.Dialog
{
    using System.Collections.Generic;
    using System.Windows;

    using ClientControl;
    using Galrivan.RWCybleTool.Manager.Utils.Model;

    public partial class ParametersControlWindow : GalrivanWindow
    {
        #region properties

        public List<ParametersControlError> ErrorList
        {
            get; private set;
        }

        public string Miu
        {
            get;
            private set;
        }

        public MessageBoxResult Result
        {
            get;
            private set;
        }

        #endregion

        #region methods

        public ParametersControlWindow(string miu, IEnumerable<ParametersControlError> errorList)
        {
            this.Miu = miu;
            // Copying into a new list means later changes to the caller's sequence do not reach
            // the dialog.
            this.ErrorList = new List<ParametersControlError>(errorList);
            // Cancel is the default, so closing the window any way other than the OK button
            // reports Cancel.
            this.Result = MessageBoxResult.Cancel;

            this.InitializeComponent();
        }

        void OkButtonClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }

        #endregion
    }
}
