namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    using System.Windows.Controls;

    using Galrivan.RWCybleTool.Desktop.ViewModel.Product;
    using Galrivan.RWCybleTool.Utils.Cyble;

    /// <summary>
    /// Logique d'interaction pour ProductFramesView.xaml
    /// </summary>
    public partial class ProductFramesView : UserControl, IDetailView
    {

        /// <summary>
        /// inner ref to the context
        /// </summary>
        private readonly ProductFramesViewModel ctx;

        /// <summary>
        /// enabled or not
        /// </summary>
        private bool enabled;

        /// <summary>
        /// The constructor
	    /// Initializes a new instance of the <see cref="ProductFramesView" /> class
        /// </summary>
        public ProductFramesView()
        {
            this.InitializeComponent();

            // The context is created by the XAML DataContext; a missing or differently typed one
            // makes every member a no-op.
            this.ctx = this.DataContext as ProductFramesViewModel;
        }

		/// <summary>
		/// Gets or sets a value indicating whether Enabled.
		/// </summary>
		/// <value>
		///   <c>true</c> if enabled; otherwise, <c>false</c>.
		/// </value>
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			
			set
			{
				this.enabled = value;
				if (this.ctx == null)
				{
					return;
				}

				this.ctx.Enabled = value;
			}
		}

        /// <summary>
        /// Displays the product type specific details.
        /// </summary>
        /// <param name="cyble">The product being displayed.</param>
        public void DisplaySpecificDetails(ICyble cyble)
        {
            // Unlike the display view, every non-null product is read here without a product type
            // check.
            if (this.ctx == null || cyble == null)
            {
                return;
            }
            
            this.ctx.ReadCmd.Execute(null);
        }

        /// <summary>
        ///     Clear this object to its blank/initial state.
        /// </summary>
        public void Clear()
        {
            if (this.ctx == null)
            {
                return;
            }

            this.ctx.Clear();
        }
    }
}
