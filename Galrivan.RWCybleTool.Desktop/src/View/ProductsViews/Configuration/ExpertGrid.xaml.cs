/*
 * Code-behind for the expert grid control; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration
{
    /// <summary>
    /// Interaction logic for ExpertGrid.xaml
    /// </summary>
    public partial class ExpertGrid : UserControl
    {
        public ExpertGrid()
        {
            InitializeComponent();
        }
    }
}
