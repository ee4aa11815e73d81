/*
 * A user control that, for the three Intelis product types, prepares its ProductDisplayContext and
 * runs its read command while a waiting overlay is shown. Enabled and Clear are passed on to the
 * same context. The context is read once from DataContext at construction, and a null context
 * makes every member do nothing.
 */
namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    using System.Windows.Controls;

    using Galrivan.RWCybleTool.Desktop.Model;
    using Galrivan.RWCybleTool.Desktop.ViewModel.Product;
    using Galrivan.RWCybleTool.Manager.Utils.Model;
    using Galrivan.RWCybleTool.Manager.Utils.Resources;
    using Galrivan.RWCybleTool.Utils.Cyble;
    using Galrivan.RWCybleTool.Utils.Product;

    /// <summary>
    ///     Logique d'interaction pour ProductDisplayView.xaml
    /// </summary>
    public partial class ProductDisplayView : UserControl, IDetailView
    {
        #region Fields

        #region Private

        /// <summary>
        /// Null if DataContext was not a ProductDisplayContext at construction, and no handler
        /// updates it later.
        /// </summary>
        private readonly ProductDisplayContext ctx;

        private bool enabled;

	    #endregion Private

		#endregion Fields

		#region Constructors                                 

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see
        ///         cref="Galrivan.RWCybleTool.Desktop.View.ProductsViews.ProductDisplayView" />
        ///     class.
        /// </summary>
        public ProductDisplayView()
        {
            this.InitializeComponent();

            this.ctx = this.DataContext as ProductDisplayContext;
        }  

        #endregion Constructors

        #region Public                                                                                   

        #region Properties                                                                               

        /// <summary>
        ///     Gets ou sets a value indicating whether Enabled.
        /// </summary>
        /// <value>
        ///     <c>
        ///         true
        ///     </c>
        ///     if enabled; otherwise,
        ///     <c>
        ///         false
        ///     </c>
        ///     .
        /// </value>
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            
            set
            {
                // The flag is stored even without a context, and passed on only when one exists.
                this.enabled = value;
                if (this.ctx == null)
                {
                    return;
                }

                this.ctx.Enabled = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>Displays the product type specific details.</summary>
        /// <param name="cyble">The product being displayed.</param>
        public void DisplaySpecificDetails(ICyble cyble)
        {
            if (this.ctx == null)
            {
                return;
            }

            // Null and Unknown products leave the display untouched.
            if (cyble == null || cyble.ProductType == ProductType.Unknown)
            {
                return;
            }

            if (cyble.ProductType != ProductType.IntelisMBus
                && cyble.ProductType != ProductType.IntelisRf
                && cyble.ProductType != ProductType.InteliswMBus)
            {
                return;
            }
            
            // Both context preparations run before the overlay appears and before the read command
            // runs.
            this.ctx.Initialize();
           
            this.ctx.InitializeAlarmDisplay();
            // The overlay is closed as soon as Execute returns.
            FrameManager.GetInstance().SendEvent(new EventWaiting(true, ResxStrings.ReadingMessage, false));
            this.ctx.ReadCmd.Execute(null);
            FrameManager.GetInstance().SendEvent(new EventWaiting(false, null, false));
        }

        /// <summary>Clear this object to its blank/initial state.</summary>
        public void Clear()
        {
            if (this.ctx == null)
            {
                return;
            }

            // Leaves the view itself unchanged and resets only the context.
            this.ctx.Clear();
        }

        #endregion Methods

        #endregion Public
    }
}
