/*
 * A user control that hands the product to its ProductInfosContext to fill the info list, and
 * passes Clear on to that context. The context is read once from DataContext at construction.
 * Enabled is a plain flag that is not passed on.
 */
namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    using System.Windows.Controls;

    using Galrivan.RWCybleTool.Desktop.ViewModel.Product;
    using Galrivan.RWCybleTool.Utils.Cyble;

    /// <summary>
    /// Logique d'interaction pour ProductInfosView.xaml
    /// </summary>
    public partial class ProductInfosView : UserControl, IDetailView
    {
        /// <summary>
        /// Null when DataContext was not a ProductInfosContext at construction, and every call then
        /// does nothing.
        /// </summary>
        private readonly ProductInfosContext ctx;

        public ProductInfosView()
        {
            this.InitializeComponent();
            this.ctx = this.DataContext as ProductInfosContext;
        }

        public bool Enabled { get; set; }

        public void DisplaySpecificDetails(ICyble cyble)
        {
            if (this.ctx == null)
            {
                return;
            }

            if (cyble == null)
            {
                return;
            }

            // Any non-null product is forwarded, whatever its type.
            this.UpdateInfo(cyble);
        }

        public void Clear()
        {
            if (this.ctx == null)
            {
                return;
            }

            this.ctx.Clear();
        }

        private void UpdateInfo(ICyble cyble)
        {
            this.ctx.UpdateInfoList(cyble);
        }
    }
}
