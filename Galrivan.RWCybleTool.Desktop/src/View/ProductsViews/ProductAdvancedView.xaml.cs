/*
 * A user control that passes product details and its Enabled flag to a ProductAdvancedContext, and
 * supplies that context with an export file path chosen by the user. The context is taken from
 * DataContext at construction and again on every DataContext change, and each time the view
 * subscribes to ExportContext.ExportPathDialogToDisplay. When that event is raised, the view
 * switches to the UI thread and waits there while it clears ExportPath and shows a save-file
 * dialog. It then writes the chosen file name back, or leaves the path empty on cancel. Errors in
 * that path are logged and not thrown.
 */
namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Galrivan.RWCybleTool.Desktop.Resources;
    using Galrivan.RWCybleTool.Desktop.ViewModel.Product;
    using Galrivan.RWCybleTool.Utils;
    using Galrivan.RWCybleTool.Utils.Cyble;
    using Galrivan.RWCybleTool.Utils.Product;

    using Microsoft.Win32;

    /// <summary>
    /// Logique d'interaction pour ProductAdvancedView.xaml
    /// </summary>
    public partial class ProductAdvancedView : UserControl, IDetailView
    {
        #region Fields

        #region Private

        /// <summary>
        /// Null whenever DataContext is not a ProductAdvancedContext, which is why every member
        /// checks it before use.
        /// </summary>
        private ProductAdvancedContext ctx;

        private bool enabled;
        #endregion Private

		#endregion Fields

		#region Constructors                                 

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see
        ///         cref="Galrivan.RWCybleTool.Desktop.View.ProductsViews.ProductAdvancedView" />
        ///     class.
        /// </summary>
        public ProductAdvancedView()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
            // A DataContext set during InitializeComponent raises no handler, because the handler
            // is attached afterwards, so it is read here directly.
            this.ctx = this.DataContext is ProductAdvancedContext ? this.DataContext as ProductAdvancedContext : null;
            this.InitializeContext();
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
                // The flag is stored even without a context, and passed on only when a context is
                // present.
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

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Takes the new context and subscribes to it through InitializeContext.
            this.ctx = this.DataContext is ProductAdvancedContext ? this.DataContext as ProductAdvancedContext : null;
            this.InitializeContext();
        }

        private void InitializeContext()
        {
            if (this.ctx == null)
            {
                return;
            }
            
            // The context raises this when it needs a destination file, and the handler chain
            // below fills ExportContext.ExportPath.
            this.ctx.ExportContext.ExportPathDialogToDisplay += this.ContextExportPathDialogToDisplay;
        }

        private void ContextExportPathDialogToDisplay(object sender, EventArgs e)
        {
            // Invoke is synchronous, so the code that raised the event resumes only after the
            // dialog has closed and the path is set or left empty.
            this.Dispatcher.Invoke(new GetOwnerMethod(this.GetExportCsvPathOwner));
        }

        private delegate void GetOwnerMethod();

        private void GetExportCsvPathOwner()
        {
            // Any exception from the dialog step is logged here instead of reaching the code that
            // raised the event.
            try
            {
                this.GetExportCsvPathOwnerDeep();
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Error, string.Format("ProductAdvancedView -> GetExportCsvPathOwner : {0}", ex.Message));
            }
        }

        private void GetExportCsvPathOwnerDeep()
        {
            if (this.ctx == null)
            {
                return;
            }

            // Cleared first, so a cancelled dialog or an exception leaves an empty path rather
            // than the previous one.
            this.ctx.ExportContext.ExportPath = string.Empty;
            SaveFileDialog sfd = new SaveFileDialog
            {
                Title = ResxStrings.IndexLogPeriod + ".",
                Filter = ResxStrings.CSVFiles + " (*.csv)|*.csv",
                InitialDirectory = Galrivan.RWCybleTool.Utils.Configuration.StoragePath,
                FileName = "ExportIndexLogPeriod.csv"
            };

            // A false result means the user cancelled, and the path then stays empty.
            if (sfd.ShowDialog().Value == false)
            {
                return;
            }

            this.ctx.ExportContext.ExportPath = sfd.FileName;
        }

        /// <summary>Displays the product type specific details.</summary>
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

            // Only IntelisMBus, InteliswMBus and IntelisRf products reach the context, and any
            // other type leaves it unchanged.
            if (cyble.ProductType != ProductType.IntelisMBus
                && cyble.ProductType != ProductType.InteliswMBus
                && cyble.ProductType != ProductType.IntelisRf)
            {
                return;
            }
            
            this.UpdateInfo(cyble);
        }

        /// <summary>Clear this object to its blank/initial state.</summary>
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

        /// <summary>
        /// Each message goes both to the UI message channel and to the logger under the View
        /// module.
        /// </summary>
        private static void Log(Logger.Level level, string msg)
        {
            Logger.UIMessage(msg);
            Logger.Instance.Log(Logger.Module.View, level, msg);
        }

        #endregion Methods

        #endregion Public
    }
}
