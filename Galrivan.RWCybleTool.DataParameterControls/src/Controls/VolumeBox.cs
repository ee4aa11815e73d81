/*
 * Text box for a volume tied to a ViewVolumeParameter taken from the DataContext. It subscribes a
 * listener to that parameter and shows the volume it reports, reformatted to keep its decimal
 * count. Typing is filtered to digits and separators, spaces are stripped and the length is capped
 * at 8 or 9 digits plus one separator. Validity is checked against the parameter on each change
 * and the text is submitted through Input on focus loss; the update and dlgView flags decide which
 * notifications and submissions this box acts on.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galrivan.Mcn.Utils;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Parameters;
using Logger = Galrivan.RWCybleTool.Utils.Logger;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    public class VolumeBox : TextControl
    {
        /// <summary>
        /// Replaced on each DataContext change; null when the parameter is not a
        /// ViewVolumeParameter.
        /// </summary>
        private ViewVolumeParameter paramVolume;

        private readonly int size;

        public override string Value
        {
            set
            {
                // The assigned string is not used: the box shows paramVolume.Volume() formatted,
                // or empty text when no volume parameter is attached.
                UpdateInternalTry(SetValue, GetVolume(value), "SetValue");
            }
        }

        public VolumeBox(bool dlgView, bool update, bool nineDigits) : base(dlgView, update)
        {
            txtBox.LostFocus += TxtBoxOnLostFocus;
            size = nineDigits ? 9 : 8;
        }

        private string GetVolume(string value)
        {
            return paramVolume == null ? string.Empty : Format(paramVolume.Volume(), false);
        }

        private void SetValue(string value)
        {
            txtBox.Text = value;
        }

        protected override void ParamDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.ParamDataContextChanged(sender, e);
            // Detach from the previous parameter first so it stops pushing values into this box.
            if (paramVolume != null)
            {
                paramVolume.RemoveListener(Listener);
            }
            paramVolume = param as ViewVolumeParameter;
            if (paramVolume == null)
            {
                return;
            }

            paramVolume.AddListener(Listener);
            // Without update mode the parameter is refreshed from its stored value; with it,
            // FromParamUpdate runs only when the parameter reports ToUpdate.
            if (!update)
            {
                paramVolume.UpdateFromParamValue();
                return;
            }

            if (update && paramVolume.ToUpdate)
            {
                paramVolume.FromParamUpdate();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            if (paramVolume != null)
            {
                paramVolume.RemoveListener(Listener);
            }
        }

        private void Listener(string volume, bool pupdate)
        {
            // Outside dialog view, a notification is ignored when its update flag differs from
            // this box's.
            if (!dlgView && update != pupdate)
            {
                return;
            }
            UpdateInternalTry(SetValue, Format(volume, false), "Listener");
            Validate(!paramVolume.Validate(volume));
        }

        protected override void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Set by UpdateText, so the box's own rewrites don't rerun the filtering.
            if (internalUpdate)
            {
                return;
            }

            try
            {
                OnTextChangedTry(sender, e);
            }
            catch (Exception exc)
            {
                Logger.Instance.Log(Logger.Module.PERSO_UPDATE, Logger.Level.ERROR,
                    String.Format("Personalization.VolumeBoxTextChanged Exception {0}", exc.Message));
            }
        }

        private void OnTextChangedTry(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                Validate(true);
                return;
            }

            for (int i = 0; i < textBox.Text.Length; i++)
            {
                OnTextChangedTextLoop(textBox, i);
            }

            foreach (TextChange change in e.Changes)
            {
                OnTextChangedChangeLoop(textBox, change);
            }

            CheckLength();
            Validate(!paramVolume.Validate(textBox.Text));
        }

        private void OnTextChangedChangeLoop(TextBox box, TextChange change)
        {
            if (change.AddedLength == 0)
            {
                return;
            }

            // If any character of an inserted chunk is neither a digit nor a separator, the whole
            // chunk is removed, e.g. pasting "12a" drops all three characters, and the caret
            // returns to the insertion point.
            string newText = box.Text.Substring(change.Offset, change.AddedLength);
            for (int i = 0; i < newText.Length; i++)
            {
                char test = newText[i];
                if (!char.IsDigit(test) && !ViewVolumeParameter.IsSeparator(test))
                {
                    string front = box.Text.Substring(0, change.Offset);
                    string back = box.Text.Substring(change.Offset + change.AddedLength);
                    UpdateText(front + back);
                    box.CaretIndex = front.Length;
                    return;
                }
            }
        }

        private void OnTextChangedTextLoop(TextBox box, int index)
        {
            if (box.Text[index] == ' ')
            {
                string newText = box.Text.Substring(0, index) +
                                 box.Text.Substring(index + 1, box.Text.Length - index - 1);
                int pos = box.CaretIndex;
                UpdateText(newText);
                // Steps the caret back only when it sat at or after the removed space and
                // UpdateText left it where it was.
                if (box.CaretIndex < index || pos > box.CaretIndex)
                {
                    return;
                }
                box.CaretIndex--;
            }
        }

        private void CheckLength()
        {
            // One extra character is allowed when a separator is present, e.g. size 8 with
            // "1234567,89" gives maxSize 9 and the text is cut to "1234567,8".
            int maxSize = size + (txtBox.Text.Any(ViewVolumeParameter.IsSeparator) ? 1 : 0);
            if (txtBox.Text.Length < maxSize)
            {
                return;
            }
            // Assigned directly rather than through UpdateText, so TextChanged is raised again and
            // the cut text is checked once more.
            txtBox.Text = txtBox.Text.Substring(0, maxSize);
            txtBox.CaretIndex = maxSize;
        }

        private void UpdateText(string text)
        {
            internalUpdate = true;
            var pos = txtBox.CaretIndex;
            txtBox.Text = text;
            txtBox.CaretIndex = pos;
            internalUpdate = false;
        }
        
        protected override void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            // Overrides the base handler without calling it; Escape is matched but no key triggers
            // any action.
            switch (e.Key)
            {
                case Key.Escape:
                    break;
            }
        }

        private void TxtBoxOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // Empty text, or a box that is neither in dialog view nor in update mode, is marked
            // valid without submitting.
            if (string.IsNullOrEmpty(Value) || (!dlgView && !update))
            {
                Validate(false);
                return;
            }

            if (!paramVolume.Input(Value))
            {
                Validate(true);
            }
        }

        protected override void ParameterChanged(string property)
        {
            // Reacts only to changes of the Value property, and only when this box is not in
            // update mode.
            if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.Value), property) != 0 || update)
            {
                return;
            }

            string volume = paramVolume.Volume();
            UpdateInternalTry(SetValue, Format(volume, false), "ParameterChanged");
        }

        private string Format(string value, bool convUnit = true)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // double.Parse and the separator lookup both use the current culture; the decimal
            // count is the length of the text after the currency decimal separator.
            double volVal = double.Parse(value);
            string sep = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            string[] valSplit = value.Split(sep.ToCharArray());
            int nbrDigit = valSplit.Length > 1 ? valSplit[1].Length : 0;
            // Every caller in this class passes false; with true the value is divided by 1000 and
            // three more decimals are kept, e.g. "3" becomes 0.003.
            if (convUnit)
            {
                volVal /= 1000d;
                nbrDigit += 3;
            }

            string result = Utils.Utils.ToString(volVal);
            valSplit = result.Split(sep.ToCharArray());
            int nbrDigit_2 = 0;
            // Restores decimals that formatting dropped: for "5,00" in a comma culture, if the
            // reformatted text is "5", a separator is appended and then two zeros, giving "5,00".
            if (valSplit.Length > 1)
            {
                nbrDigit_2 = valSplit[1].Length;
            }
            else if (nbrDigit > 0)
            {
                result += sep;
            }

            if (nbrDigit > nbrDigit_2)
            {
                string extendVal = new string('0', nbrDigit - nbrDigit_2);
                result += extendVal;
            }

            return result;
        }
    }
}
