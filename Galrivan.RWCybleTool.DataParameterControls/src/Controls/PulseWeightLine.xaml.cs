/*
 * Code-behind of a small item view showing a pulse weight, its litre value and a unit in three
 * text elements.
 */
using System.Windows.Controls;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    /// <summary>
    /// Interaction logic for PulseWeightLine.xaml
    /// </summary>
    public partial class PulseWeightLine : UserControl
    {
        private void Init()
        {
            InitializeComponent();
        }

        public PulseWeightLine()
        {
            Init();
        }

        public PulseWeightLine(string format, string value, string unit)
        {
            // The named text elements exist only after InitializeComponent, so it runs before they
            // are filled.
            Init();

            this.format.Text = format;
            this.value.Text = value;
            this.unit.Text = unit;
        }
    }
}
