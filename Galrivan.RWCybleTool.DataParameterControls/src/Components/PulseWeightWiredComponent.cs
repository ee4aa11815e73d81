/*
 * Combo box that at construction hands itself to PulseWeightControl.InitControl with
 * EnumModuleCom.MBusWired, and exposes its Items through the explicit IComboControl member.
 */
using System.Windows.Controls;
using Galrivan.RWCybleTool.DataParameterControls.Controls;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.DataParameterControls.Components
{
    public class PulseWeightWiredComponent : ComboBox, IComboControl
    {
        public PulseWeightWiredComponent()
        {
            PulseWeightControl.InitControl(this, EnumModuleCom.MBusWired);
        }

        ItemCollection IComboControl.Items => Items;
    }
}
