/*
 * Switches a configuration view between standard and expert display. Setting IsExpertView raises
 * change notifications for both IsExpertView and ConfigurationStyle. Bindings then pick up the
 * matching data grid style, which is looked up by resource key.
 */
using Galrivan.Mcn.Utils;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration
{
    /// <summary>
    /// Interaction logic for ConfigurationView.xaml
    /// </summary>
    public partial class ConfigurationView : UserControl, INotifyPropertyChanged
    {
        public ConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// FindResource throws if neither style key can be resolved from this control's resources.
        /// </summary>
        public Style ConfigurationStyle
        {
            get
            {
                if (!IsExpertView)
                {
                    return FindResource("StandardDataGridStyle") as Style;
                }
                else
                {
                    return FindResource("ExpertDataGridStyle") as Style;
                }
            }
        }

        private bool isExpertView = false;
        public bool IsExpertView
        {
            get
            {
                return isExpertView;
            }

            // The setter raises notifications even when the value does not change.
            set
            {
                isExpertView = value;
                OnPropertyChanged(NameOf<ConfigurationView>.Property(model => model.IsExpertView));
                // ConfigurationStyle is computed from IsExpertView, so it must be announced
                // alongside it.
                OnPropertyChanged(NameOf<ConfigurationView>.Property(model => model.ConfigurationStyle));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion INotifyPropertyChanged Members
    }
}
