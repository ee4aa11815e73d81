/*
 * A modal dialog that passes a ConfigurationUpdateContext and the isMBus14 flag to its paramsView,
 * then reports in Validated whether the user accepted. OK sets Validated and has paramsView write
 * its values back through UpdateContext before closing. Cancel, or any other way of closing,
 * leaves Validated false.
 */
namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration
{
    using System.Windows;

    using Galrivan.ClientControl;
    using Galrivan.RWCybleTool.Desktop.ViewModel;

    public partial class ConfigurationUpdateView : GalrivanWindow, IConfigurationUpdateView
    {
        #region properties

        public bool Validated { get; private set; }

        #endregion

        #region methods

        /// <summary>
        /// Hides Window.ShowDialog's bool? return so the method matches the interface's void
        /// signature, and callers read the outcome from Validated instead.
        /// </summary>
        public new void ShowDialog()
        {
            base.ShowDialog();
        }

        public ConfigurationUpdateView(ConfigurationUpdateContext ctx, bool isMBus14)
        {
            // InitializeComponent must run first because it creates the paramsView field used on
            // the next line.
            this.InitializeComponent();

            paramsView.SetContext(ctx, isMBus14);
            this.Validated = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Validated = true;
            this.paramsView.UpdateContext();
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Validated = false;
            this.Close();
        }

        #endregion
    }
}

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration
{
    /// <summary>
    /// The dialog of the linked parameters, as its view model sees it.
    /// </summary>
    public interface IConfigurationUpdateView
    {
        bool Validated { get; }

        void ShowDialog();
    }
}
