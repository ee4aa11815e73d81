/*
 * Code-behind for the standard grid control. Its constructor only calls InitializeComponent, so
 * whatever the control shows and does is defined in its XAML markup and bindings.
 */
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Desktop.ViewModel;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration
{
    /// <summary>
    /// Interaction logic for StandardGrid.xaml
    /// </summary>
    public partial class StandardGrid : UserControl
    {
        public StandardGrid()
        {
            // Builds the elements declared in the XAML for this control.
            InitializeComponent();
        }
    }
}
