/*
 * Provides a user control with a bindable ItemsSource dependency property and a plain Elements
 * property that returns the same value. When ItemsSource is set, the static change callback passes
 * control to the instance. The instance then re-coerces the value and raises PropertyChanged so
 * that bindings on Elements read the new collection.
 */
using Galrivan.Mcn.Utils;
using Galrivan.RWCybleTool.Desktop.Controls;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration
{
    /// <summary>
    /// Interaction logic for ConfigurationExpertView.xaml
    /// </summary>
    public partial class ConfigurationExpertView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Elements has no change notification of its own, so DataChanged raises one for it each
        /// time ItemsSource changes.
        /// </summary>
        public IEnumerable Elements
        {
            get
            {
                return ItemsSource;
            }
        }  

        public ConfigurationExpertView()
        {
            InitializeComponent();
        }

        #region NotifyDataChanged

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private void DataChanged()
        {
            // The property name comes from the NameOf helper applied to the Elements member of
            // PersonalizationDataGrid.
            OnPropertyChanged(NameOf<PersonalizationDataGrid>.Property(v => v.Elements));
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ConfigurationExpertView), new UIPropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Registered in the property metadata, this callback runs on every value change and
        /// ignores objects that are not a ConfigurationExpertView.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var view = o as ConfigurationExpertView;
            if (view != null)
            {
                view.OnValueChanged();
            }
        }

        protected void OnValueChanged()
        {
            CoerceValue(ItemsSourceProperty);
            DataChanged();
        }

        /// <summary>
        /// If no handler is attached, the notification is dropped.
        /// </summary>
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion NotifyDataChanged
    }
}
