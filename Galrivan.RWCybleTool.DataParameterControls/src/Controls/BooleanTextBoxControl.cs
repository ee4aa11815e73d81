/*
 * Text control that shows one of two caller-supplied texts for a boolean value. String input is
 * first turned into a boolean through BoolToString, and an empty string blanks the box.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System;

    using Utils.Converters;

    public class BooleanTextBoxControl : TextControl
    {
        private readonly string textTrue;
        private readonly string textFalse;

        public BooleanTextBoxControl(string textTrueIfDlg, string textFalseIfDlg, bool dlgView = false) 
            : base(dlgView, true, false)
        {
            textTrue = textTrueIfDlg;
            textFalse = textFalseIfDlg;
        }

        protected override string ClassName()
        {
            return "BooleanTextBoxControl";
        }

        public void SetValue(bool val)
        {
            base.Value = val ? textTrue : textFalse;
        }

        public void SetValue(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                base.Value = string.Empty;
            }
            else
            {
                SetValue(BoolToString.Convert(val));
            }
        }

        /// <summary>
        /// Every assignment goes through SetValue(string), so the box never shows the raw input;
        /// reading returns the displayed text, e.g. textTrue.
        /// </summary>
        public override string Value
        {
            get
            {
                return base.Value;
            }

            set
            {
                SetValue(value);
            }
        }
    }
}
