/*
 * Code-behind that only loads its markup; it holds no other logic.
 */
namespace Galrivan.RWCybleTool.Desktop.View.ConnectViews
{
    using System.Windows.Controls;

    public partial class SummaryView : UserControl
    {
        public SummaryView()
        {
            this.InitializeComponent();
        }
    }
}
