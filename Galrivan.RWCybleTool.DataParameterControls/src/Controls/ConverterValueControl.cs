/*
 * Text control that shows integer values through an optional converter's description and shows any
 * other text as given.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System;

    using Utils.Converters;

    public class ConverterValueControl : TextControl
    {
        public ConverterValueControl(IConverter converter, bool dlgView = false, bool update = true) 
            : base(dlgView, update, false)
        {
            this.Converter = converter;
        }

        protected override string ClassName()
        {
            return "ConverterValueControl";
        }

        public override string Value
        {
            set
            {
                // Only the setter is overridden; reading Value keeps the base behaviour.
                UpdateInternalTry(SetValue, value, "SetValue");
            }
        }

        private void SetValue(string value)
        {
            int intValue;
            bool isDigit = Int32.TryParse(value, out intValue);
            // Example: "3" shows Converter.Description(3), while "abc", or any text when Converter
            // is null, is shown unchanged.
            txtBox.Text = Converter == null || ! isDigit ? value : Converter.Description(intValue);
        }

        public string Text
        {
            get
            {
                return txtBox.Text;
            }
        }

        public IConverter Converter { get; private set; }
    }
}
