/*
 * Offers a communication module's pulse-weight choices in two forms: a plain ComboBox and a
 * parameter-bound combo control. Both fill their items through the same InitControl. It pairs each
 * entry of the module converter's pulse-weight list with the matching litres entry in a
 * PulseWeightLine. Label builds the same text for one index without creating a control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    public class PulseWeightBox : ComboBox, IComboControl
    {
        /// <summary>
        /// The wired modules' list, for boxes declared in XAML.
        /// </summary>
        public PulseWeightBox() : this(EnumModuleCom.MBusWired)
        {
        }

        /// <summary>
        /// Items are filled first, then the default ComboBox style is looked up and applied; if no
        /// style is found, the control keeps its own.
        /// </summary>
        public PulseWeightBox(EnumModuleCom module)
        {
            PulseWeightControl.InitControl(this, module);

            Style currentStyle = FindResource(typeof(ComboBox)) as Style;

            if (null != currentStyle)
            {
                Style = currentStyle;
            }

            Foreground = new SolidColorBrush(Colors.Black);
        }

        ItemCollection IComboControl.Items
        {
            get
            {
                return Items;
            }
        }
    }

    public class PulseWeightControl : ParamComboBase, IComboControl
    {
        public PulseWeightControl(EnumModuleCom module,  bool dlg = false)
            : base(dlg)
        {
            InitControl(this, module);

            // FindResource throws when no 'MainForeground' resource can be reached from this
            // control.
            Foreground = (SolidColorBrush) FindResource("MainForeground");
        }

        protected override string ClassName()
        {
            return "PulseWeightBox";
        }

        /// <summary>
        /// The count comes from the pulse-weight list, so the litres list must be at least as long;
        /// items are appended after any already present.
        /// </summary>
        internal static void InitControl(IComboControl ctrl, EnumModuleCom module)
        {
            IVolumeConverter converter = VolumeConverter.Converter(module);

            string[] pulseWeights = converter.ListPulseWeight();
            string[] pulseWeightLitres = converter.ListPulseWeightlitre();

            int count = pulseWeights.Count();

            for (int i = 0; i < count; i++)
            {
                ctrl.Items.Add(new PulseWeightLine(pulseWeights[i],pulseWeightLitres[i], ResxStrings.LiterPerPulse));
            }
        }

        /// <summary>
        /// An index at or past the list's end gives the boundary error text. Otherwise the result
        /// reads weight, dash, litres, unit, e.g. weight 'A', litres 'B' and unit 'U' give 'A - B
        /// U'.
        /// </summary>
        public static string Label(int index, EnumModuleCom module)
        {
            IVolumeConverter converter = VolumeConverter.Converter(module);

            string[] pulseWeights = converter.ListPulseWeight();
            string[] pulseWeightLitres = converter.ListPulseWeightlitre();

            if (index >= pulseWeights.Length)
            {
                return LabelError();
            }

            return LabelFormat(index, pulseWeights, pulseWeightLitres);
        }

        private static string LabelError()
        {
            return ResxStrings.ValueOutsideBoundaryError;
        }

        private static string LabelFormat(int index, string[] pulseWeights, string[] pulseWeightLitres)
        {
            return string.Format("{0} - {1} {2}", pulseWeights[index], pulseWeightLitres[index], ResxStrings.LiterPerPulse);
        }
    }
}
