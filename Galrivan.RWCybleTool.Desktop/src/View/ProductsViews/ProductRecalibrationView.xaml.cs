namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    using System.Windows;
    using System.Windows.Controls;

    using Galrivan.RWCybleTool.Desktop.ViewModel.Product.Ultrasonic.Recalibration;
    using Galrivan.RWCybleTool.Utils.Cyble;

    /// <summary>
    /// Logique d'interaction pour ProductRecalibrationView.xaml
    /// </summary>
    public partial class ProductRecalibrationView : UserControl, IDetailView
    {
        /// <summary>
        /// Not readonly because the context can be replaced when DataContext changes.
        /// </summary>
        private UltrasonicRecalibrationContext ctx;

        private bool enabled;

        public ProductRecalibrationView()
        {
            this.InitializeComponent();
            // The DataContext may be assigned after construction, so the reference is refreshed on
            // every change; any other type yields null.
            this.DataContextChanged += this.OnDataContextChanged;
            this.ctx = this.DataContext is UltrasonicRecalibrationContext ? this.DataContext as UltrasonicRecalibrationContext : null;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            this.ctx = this.DataContext is UltrasonicRecalibrationContext ? this.DataContext as UltrasonicRecalibrationContext : null;
        }

        /// <summary>Gets or sets a value indicating whether Enabled.
        /// For recalibration, each time we leave this UI, we need to do some cleaning steps</summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get 
            { 
                return this.enabled; 
            }
            
            set
            {
                // ExitProcess runs only on a true-to-false transition, so repeated disables or a
                // disable before any enable do not clean up twice.
                if (!value && this.enabled && this.ctx != null)
                {
                    this.ctx.ExitProcess();
                }

                this.enabled = value;
            }
        }

        /// <summary>Clear this object to its blank/initial state.</summary>
        public void Clear()
        {
        }

        /// <summary>Displays the detailed informations on the product being displayed.</summary>
        /// <param name="cyble">The product being displayed.</param>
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

            this.ctx.InitProcess(cyble);
        }

        /// <summary>
        /// Both boxes share this handler; it can fire while the XAML is still loading, before all
        /// named elements exist, hence the null check.
        /// </summary>
        private void InputErrorValidation(object sender, TextChangedEventArgs e)
        {
	        if (this.InputErrorAtQ2 == null || this.InputErrorAtQ3 == null || this.NextStepButton == null)
			{
				return;
			}
			bool noErrorInQ3 = !Validation.GetHasError(this.InputErrorAtQ3);
	        bool noErrorInQ2 = !Validation.GetHasError(this.InputErrorAtQ2);
			// Next is enabled only while neither box carries a binding validation error.
			this.NextStepButton.IsEnabled	= noErrorInQ3 && noErrorInQ2;	          
        }
    }
}
