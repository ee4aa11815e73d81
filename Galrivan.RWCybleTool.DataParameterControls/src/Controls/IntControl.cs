/*
 * Integer entry box built on the text control, with bounds and maximum length set once at
 * construction from a byte size of 1, 2 or 4 and a signed flag. Each edit is filtered down to
 * digits plus a leading minus sign and checked against the bounds, which switches the error style.
 * The result is then pushed into the bound parameter's Update value and ToUpdate flag under the
 * internal-update guard. When the box loses focus, the text is rewritten in invariant form and
 * written to the parameter if that changed it.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    public class IntControl : TextControl
    {
        /// <summary>
        /// Set from the negated signed flag; when true, a typed minus sign is dropped and the
        /// bounds start at zero.
        /// </summary>
        protected internal readonly bool isUnsigned;
        /// <summary>
        /// Captured from the current culture when the control is built, so the sign the edit filter
        /// keeps follows that culture.
        /// </summary>
        private readonly string negativeSign;

        /// <summary>
        /// Inclusive bounds used by Validate; both stay at zero for any size other than 1, 2 or 4.
        /// </summary>
        protected int minValue;
        private int maxValue;

        public int MaxValue
        {
            get { return maxValue; }
        }

        protected override string ClassName()
        {
            return "IntControl";
        }

        /// <summary>
        /// The public form always builds a signed control; an unsigned one can only come from the
        /// protected constructor.
        /// </summary>
        public IntControl(int size, bool dlgView = false)
            : this(size, true, dlgView)
        {
        }

        /// <summary>
        /// Update mode is the opposite of dialog view, and incoming text is never trimmed from the
        /// left.
        /// </summary>
        protected IntControl(int size, bool signed = true, bool dlgView = false)
            : base(dlgView, !dlgView, false)
        {
            isUnsigned = !signed;
            negativeSign = CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
            Init(size);
        }

        private void Init(int size)
        {
            InitMinMax(size);
            InitMinMaxInt32(size);
            // Reformatting to canonical form happens only on focus loss, not on each keystroke.
            txtBox.LostFocus += OnLostFocus;
        }

        private void InitMinMax(int size)
        {
            // An out-of-range size is logged but not rejected; the checks that follow then leave
            // the bounds untouched.
            if (size <= 0 || size > 4)
            {
                Log(Logger.Level.Error, string.Format("InitMinMax error size[{0}]", size));
            }

            if (1 == size)
            {
                InitByte();
            }

            if (2 == size)
            {
                InitShort();
            }
        }

        private void InitByte()
        {
            minValue = isUnsigned ? 0 : -128;
            maxValue = isUnsigned ? 255 : 127;
            // Room for the widest value's digits plus one for the sign, e.g. signed byte '-128' is
            // 4 characters.
            MaxLength = isUnsigned ? 3 : 4;
        }

        private void InitShort()
        {
            minValue = isUnsigned ? 0 : -32768;
            maxValue = isUnsigned ? 65535 : 32767;
            MaxLength = isUnsigned ? 5 : 6;
        }

        /// <summary>
        /// Size 4 takes the full Int32 range; MaxLength is not set here, so it keeps whatever the
        /// base or the parameter's Length gives it.
        /// </summary>
        private void InitMinMaxInt32(int size)
        {
            if (4 != size)
            {
                return;
            }

            minValue = int.MinValue;
            maxValue = int.MaxValue;
        }

        /// <summary>
        /// Checks only the upper bound: empty text counts as valid, unparsable text as an error,
        /// and e.g. -5 passes even on an unsigned control.
        /// </summary>
        protected virtual bool ValidateMax(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Validate(false);
            }

            try
            {
                int test = int.Parse(value);

                return Validate(test > maxValue);
            }
            catch (Exception)
            {
                return Validate(true);
            }
        }
        /// <summary>
        /// Empty text is valid. Text int.Parse rejects, such as a lone minus sign or a number
        /// beyond Int32, is an error, and so is any number outside minValue..maxValue (signed byte:
        /// '200' fails, '-128' passes).
        /// </summary>
        protected virtual bool Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Validate(false);
            }

            try
            {
                int test = int.Parse(value);
                return Validate(test < minValue || test > maxValue);
            }
            catch (Exception)
            {
                return Validate(true);
            }
        }

        /// <summary>
        /// Rewrites parsable text in invariant form, e.g. '-007' becomes '-7'. Empty text stays
        /// empty, and unparsable text is left in place and only marked in error.
        /// </summary>
        protected virtual void Format(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Value = string.Empty;
                return;
            }

            try
            {
                int test = int.Parse(value);

                Value = test.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Validate(true);
            }
        }

        protected virtual long Converter(string val)
        {
            return Utils.Utils.IntConverter(val);
        }

        /// <summary>
        /// Compares numbers, not strings, by running the box, the parameter's Value and its Update
        /// through Converter. Update is overwritten when the typed number differs from it, or when
        /// the box has text while Value or Update is empty. ToUpdate ends true only when the box is
        /// non-empty and its number differs from Value, and it is written only when it must change.
        /// </summary>
        protected override void UpdateParam()
        {
            long current = Converter(param.Value);
            long txt = Converter(Value);
            long update = Converter(param.Update);

            if (txt != update || (string.IsNullOrEmpty(param.Value) && !string.IsNullOrEmpty(Value)) || (string.IsNullOrEmpty(param.Update) && !string.IsNullOrEmpty(Value)))
            {
                param.Update = Value;
            }

            bool isEmpty = current == txt || string.IsNullOrEmpty(Value);

            if (isEmpty && param.ToUpdate)
            {
                param.ToUpdate = false;
            }

            if (!isEmpty && !param.ToUpdate)
            {
                param.ToUpdate = true;
            }
        }

        protected override void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text set by the control itself (reset, loading from the parameter, parameter
            // changes) is only validated, not filtered or sent back.
            if (internalUpdate)
            {
                Validate(txtBox.Text);
                return;
            }

            try
            {
                var box = txtBox;

                string text = box.Text;

                // Digits left of the caret are counted so that, once other characters are
                // stripped, the caret can sit after those same digits.
                string left = text.Substring(0, box.CaretIndex);
                string right = text.Substring(box.CaretIndex);
                StringBuilder sb = new StringBuilder(text.Length);

                int removed = 0;

                // Parsing digits in the left text input
                bool isNegative = text.StartsWith(negativeSign);

                foreach (char c in left)
                {
                    if (char.IsDigit(c))
                    {
                        removed += 1;
                        sb.Append(c);
                    }
                }

                // Parsing digits in the right text input
                foreach (char c in right)
                {
                    if (char.IsDigit(c))
                    {
                        sb.Append(c);
                    }
                }

                // The sign survives only when the original text began with it and the control is
                // signed; it is added to the caret offset because it ends up before every digit.
                if(isNegative && !isUnsigned)
                {
                    sb.Insert(0, negativeSign);
                    removed += 1;
                }
                
                // Validation sees the filtered text, and the parameter update that follows runs
                // under the internal-update guard so the parameter's own change notifications are
                // not handled by this control.
                Validate(sb.ToString());

                // Update textbox
                TextChangedUpdateBox(box, sb.ToString(), box.CaretIndex - removed);

                // Update the param
                UpdateInternalTry(InputChangedCmd, Value, "OnTextChanged");
            }
            catch (Exception exception)
            {
                Log(Logger.Level.Error, string.Format("OnTextChanged Exception {0}", exception.Message));
            }
        }

        /// <summary>
        /// OnLostFocus event handler
        /// </summary>
        protected void OnLostFocus(object sender, RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // The pre-format text is kept so Update is written only when formatting actually
            // changed it.
            var old = Value;
            Format(Value);

            if (string.CompareOrdinal(old, Value) != 0)
            {
                param.Update = Value;
            }

            Validate(Value);
        }

        /// <summary>
        /// Callers pass the caret minus the kept-character count, so caret works out to that count.
        /// For example, '1a23' with the caret after '2' keeps '12' on the left, putting the caret
        /// at 2 in '123'. It is clamped to the new text length.
        /// </summary>
        private static void TextChangedUpdateBox(TextBox box, string text, int left)
        {
            int caret = box.CaretIndex - left;
            box.Text = text;

            box.CaretIndex = box.Text.Length < caret ? box.Text.Length : caret;
        }
    }
}
