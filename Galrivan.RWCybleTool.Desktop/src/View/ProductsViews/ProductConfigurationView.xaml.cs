/*
 * Hosts the configuration editor for the selected product inside MainConfigurationGrid, choosing
 * one of three child views from the product type held by ParserHandler.ProductTypeContext and from
 * a standard/expert toggle. The three child views are created once and share the
 * ParametersViewModel taken from this control's DataContext at construction.
 * DisplaySpecificDetails is the entry point. It resets to the standard view when the product type
 * changes and swaps in the matching child view. It refuses an encrypted product whose key is not
 * in the store. Otherwise it points the view model at the device and starts a read.
 */
using Galrivan.Mcn.Utils;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.View;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Manager.Utils.Security;
using ParserHandler = Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Security;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;
using Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration;
using Galrivan.RWCybleTool.Desktop.ViewModel;
using Galrivan.RWCybleTool.DataParameterControls.Controls;
using Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews
{
    /// <summary>
    /// Logique d'interaction pour ProductConfigurationView.xaml
    /// </summary>
    public partial class ProductConfigurationView : UserControl, IDetailView, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// True selects the standard (customized) editor and false the expert one. It starts true
        /// and is forced back to true whenever the product type changes. Setting it raises no
        /// notification, so ShowUserControls must run to refresh CanSave and VisibilityExpert.
        /// </summary>
        public bool IsStandardView { get; set; }

        private ConfigurationView configurationView;
        private ConfigurationStandardView standardView;
        private ConfigurationExpertView expertView;
        /// <summary>
        /// Shared by this control and all three child views. It is null when the DataContext set by
        /// InitializeComponent is not a ParametersViewModel, and then Enabled, Clear and
        /// DisplaySpecificDetails leave it alone.
        /// </summary>
        private ParametersViewModel ctx;
        /// <summary>
        /// Last product type seen by DisplaySpecificDetails. It starts at the enum's default value,
        /// so the first product of any other type resets the control to the standard view.
        /// </summary>
        private ProductType oldProduct;
        private bool enabled;

        public System.Windows.Visibility VisibilityExpert
        {
            get
            {
                UserModes mode = ManagerFactory.License().UserMode;
                // Expert controls are shown only in the Greentee and Supervisor license modes; any
                // other mode collapses them.
                if (mode == UserModes.Greentee || mode == UserModes.Supervisor)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public bool CanSave
        {
            get
            {
                // Saving is offered only in the expert view.
                return IsStandardView ? false : true;
            }
        }
        
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
                // The value is kept even without a view model, so the getter still reports it.
                if (ctx != null)
                {
                    ctx.Enabled = value;
                }
            }
        }
        public ProductConfigurationView()
        {
            this.InitializeComponent();

            this.configurationView = new ConfigurationView();
            this.standardView = new ConfigurationStandardView();
            this.expertView = new ConfigurationExpertView();

            // Read only once here, so a DataContext assigned later reaches neither this control
            // nor its child views.
            this.ctx = this.DataContext as ParametersViewModel;

            configurationView.DataContext = ctx;
            standardView.DataContext = ctx;
            expertView.DataContext = ctx;

            this.IsStandardView = true;
        }

        private void ModeViewSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // Rebuilds the hosted view so that it follows the current mode.
            ShowUserControls();
        }

        private void ShowUserControls()
        {
            this.FirePropertyChanged(NameOf<ProductConfigurationView>.Property(model => model.CanSave));
            //the link will not be updated by the binding because the condition "StandardView" is not a property, it is only a boolean value
            //so we must to call the following line before the binding call Visibility (IsStandardView ? Collapsed : Bind(VisibilityExpert)) will be refreshed.
            this.FirePropertyChanged(NameOf<ProductConfigurationView>.Property(model => model.VisibilityExpert));

            // The grid is emptied before the product-type check, so it stays blank when no product
            // type is set.
            this.MainConfigurationGrid.Children.Clear();

            if (ParserHandler.ProductTypeContext.GetInstance().ProductType == null)
            {
                return;
            }

            UserControl userControl;

            ProductType prodType = (ProductType)ParserHandler.ProductTypeContext.GetInstance().ProductType;
            // Example: a NamurCyble gets configurationView whatever IsStandardView is. A type not
            // listed here gets standardView when IsStandardView is true and expertView otherwise.
            switch (prodType)
            {
                case ProductType.Pulse:
                case ProductType.Switch:
                case ProductType.Swan:
                // The families whose editors are the view model's (ParametersViewModel.ViewModel).
                case ProductType.RFMCyble:
                case ProductType.SoantCyble:
                case ProductType.NamurCyble:
                    {
                        userControl = configurationView;
                        break;
                    }
                default:
                    {
                        userControl = this.standardView;
                        if (!this.IsStandardView)
                        {
                            userControl = this.expertView;
                        }
                        break;
                    }
            }

            //without both properties, the view is wrong in Gas Mode
            userControl.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            userControl.VerticalContentAlignment = VerticalAlignment.Stretch;
            this.MainConfigurationGrid.Children.Add(userControl);

            // Keeps the toggle in step with IsStandardView. WPF raises Checked, and so this method
            // again, only when IsChecked actually turns to true.
            this.modeViewSwitch.IsChecked = this.IsStandardView;

            //by default, the configuration view is standard view
            ctx.IsExpertView = !this.IsStandardView;
            // The view model and configurationView each keep their own expert flag, so both are
            // set.
            configurationView.IsExpertView = !this.IsStandardView;
        }

        public void DisplaySpecificDetails(ICyble cyble)
        {
            if (ParserHandler.ProductTypeContext.GetInstance().ProductType == null)
            {
                return;
            }

            //If productType is different of the old product type, default display is the customized display (Standard View)
            if (ParserHandler.ProductTypeContext.GetInstance().ProductType != this.oldProduct)
            {
                this.IsStandardView = true;
                this.oldProduct = (ProductType)ParserHandler.ProductTypeContext.GetInstance().ProductType;
            }

            // The view is swapped before the null checks below, so it follows the product type
            // even when there is no view model or device.
            ShowUserControls();

            if (ctx == null)
            {
                return;
            }
            // refresh invalid area
            if(cyble == null)
            {
                return;
            }
            // Devices using the Epfl norm skip the key check entirely.
            if (cyble.Norm != Galrivan.RWCybleTool.Utils.Frames.FrameManager.Norm.Epfl)
            {
                // test if key is stored
                var store = CryptographyFactory.GetStore();
                object keyStored = cyble.GetDataValue((int)ValueType.IsEncrypted);
                // The read is aborted only when a store exists, the device reports IsEncrypted as
                // true, and the store holds no encryption key for the device Id. A missing store
                // or a missing flag lets the read go ahead.
                if (store != null && keyStored != null && (bool)keyStored && store.GetKey(new SimpleIdentifier(cyble.Id), Galrivan.RWCybleTool.Utils.Security.KeyStore.KeyType.EncryptionKeyType) == null)
                {
                    // Throws, so the waiting event, the device selection and the read below never
                    // happen for this device.
                    KeyUnknown();
                }
            }

            FrameManager.GetInstance().SendEvent(new EventWaiting(true, ResxStrings.ReadingMessage, false));
            ctx.SelectedMiu(cyble.Id);
            // Pulse and Swan are edited through configurationView, so only the other types feed
            // the parameter list to the standard and expert grids.
            if (cyble.ProductType != ProductType.Pulse && cyble.ProductType != ProductType.Swan)
            {
                this.standardView.ItemsSource = ctx.ParametersList;
                this.standardView.IsGasCyble = ctx.IsGasCyble;
                this.expertView.ItemsSource = ctx.ParametersList;
            }

            ctx.ReadCmd.Execute(null);
        }

        private static void KeyUnknown()
        {
            Logger.Instance.Log(Logger.Module.Device, Logger.Level.Error, string.Format("Trying to connect to encrypted product; key unknown; connection aborted."));

            // Logs first, then throws the localized message to the caller of
            // DisplaySpecificDetails.
            throw new ApplicationException(ResxErrors.ProductKeyUnknown);
        }

        public void Clear()
        {
            if (ctx == null)
            {
                return;
            }
            ctx.Clear();
        }

        private void FirePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
