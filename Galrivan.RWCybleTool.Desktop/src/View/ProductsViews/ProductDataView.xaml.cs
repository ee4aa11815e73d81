/*
 * A WPF user control fills a product's data list for a selected product, working through the
 * ProductDataFromListContext it is bound to. The cached context is refreshed on each data context
 * change, and when it is absent or of another type the display and clear calls do nothing. Before
 * loading, a product whose norm differs from the IEC-compliant one and whose data value 3 reads
 * true needs a decryption key in the store, or an exception stops the display. Loading shows a
 * waiting message, fills the list, updates values on the UI thread, then hides the message.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Utils.Frames;

using Galrivan.RWCybleTool.Manager.Utils.Resources;

using FrameManager = Galrivan.RWCybleTool.Utils.Frames.FrameManager;
using CryptographyFactory = Galrivan.RWCybleTool.Manager.Utils.Security.CryptographyFactory;
using SimpleIdentifier = Galrivan.RWCybleTool.Manager.Utils.Security.Meters.SimpleIdentifier;
using IKeyStoreManager = Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore.IKeyStoreManager;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    /// <summary>
    /// Logique d'interaction pour ProductDataView.xaml
    /// </summary>
    public partial class ProductDataView : UserControl, IDetailView
    {
        private ProductDataFromListContext ctx;

        public bool Enabled { get; set; }

        #region Constructor

        public ProductDataView()
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
            // Read here too, so a context already present at construction is used without waiting
            // for a change event.
            this.ctx = this.DataContext as ProductDataFromListContext;
        }

        void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            this.ctx = this.DataContext as ProductDataFromListContext;
        }

        #endregion


        #region IDetailView interface

        public void DisplaySpecificDetails(ICyble cyble)
        {
            if (this.ctx == null) return;
            if (cyble == null) return;

            if (cyble.Norm != FrameManager.Norm.NormIEC13757_X_2004_07Compliant)
            {
                IKeyStoreManager store = CryptographyFactory.GetStore();
                object encryptionMode = cyble.GetDataValue(3);
                // The cast expects a boxed bool; with no store or a null value the key check is
                // skipped.
                if (store != null && encryptionMode != null && (bool)encryptionMode)
                {
                    // A null result means the store has no decryption key for this product's id.
                    if (store.GetKey(new SimpleIdentifier(cyble.Id), KeyType.DecryptionKeyType) == null)
                    {
                        KeyUnknown();
                    }
                }
            }

            Model.FrameManager.GetInstance().SendEvent(new EventWaiting(true, ResxStrings.ReadingMessage));
            UpdateData(cyble);
        }

        #endregion

        private static void KeyUnknown()
        {
            Logger.Instance.Log(Logger.Module.Security, Logger.Level.Error, string.Format("Trying to connect to encrypted product; key unknown; connection aborted."));
            // The throw happens before the waiting event is sent, so no waiting message is left
            // showing.
            throw new ApplicationException(ResxErrors.ProductKeyUnknown);
        }

        public void Clear()
        {
            if (this.ctx == null) return;
            this.ctx.Clear();
        }

        private void UpdateData(ICyble cyble)
        {
            this.ctx.UpdateDataList(cyble, (int)LoggerState.ColumnIndexes.Value);
            //If we update one of the property of the Product object by the program
            // and not by tanks of the properties parameters
            // we must update param values directly
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ctx.UpdateExternal(cyble)));

            Model.FrameManager.GetInstance().SendEvent(new EventWaiting(false));
        }
    }
}
