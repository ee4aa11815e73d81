/*
 * Lets the user view and edit a meter index string. A display element (indexCounter) shows the
 * value, and a click swaps it for a text box (indexText) where the user types a new one. Each
 * keystroke goes through ValidateIndex, which asks the volume converter for a pulse value and
 * checks the digit layout, showing an error message and error style on failure. Return, or losing
 * focus with valid text, commits the text through OnTextChanged into PulseValue and IndexCounter,
 * while Escape brings back the last text that validated. Changes to either dependency property
 * arrive in OnDataChanged, which copies IndexCounter into IndexStr and the display, with the
 * update flag guarding against re-entry.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Extension;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.DataParameterControls.Controls;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;

#endregion

namespace Galrivan.RWCybleTool.Desktop.Controls
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExessiveClassCoupling")]
    public partial class IndexCounterControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Re-entry guard for OnDataChanged: true while it runs, so the property changes it makes
        /// itself, such as capping PulseValue, do not start it again.
        /// </summary>
        private bool update;
        /// <summary>
        /// Last text that passed ValidateIndex while typing; Escape puts it back into the text box.
        /// </summary>
        private string oldIndexValue;
        private static readonly string IndexCounterStr = NameOf<IndexCounterControl>.Property(v => v.IndexCounter);

        public static readonly DependencyProperty IndexCounterProperty = DependencyProperty.Register(IndexCounterStr, 
            typeof(string), typeof(IndexCounterControl), new UIPropertyMetadata(null, OnDataChanged));

        private static readonly string PulseValueStr = NameOf<IndexCounterControl>.Property(v => v.PulseValue);

        public static readonly DependencyProperty PulseValueProperty = DependencyProperty.Register(PulseValueStr, 
            typeof(int), typeof(IndexCounterControl), new UIPropertyMetadata(-1, OnDataChanged));

        private readonly IVolumeConverter volConverter;
        private readonly Style currentStyle;
        private readonly Style errorStyle;

        public ViewElement<string> IndexStr { get; set; }

        public bool HasError { get; set; }

        public IndexCounterControl()
        {
            // The validation rule ignores its argument and reads IndexStr.Value itself.
            IndexStr = new ViewElement<string>
            {
                ValidationRule = data => ValidateIndex()
            };

            InitializeComponent();
            // Uses the culture's currency decimal separator, the same one ValidateIndex looks for;
            // unless IndexCounter already holds a value, the OnDataChanged call below replaces
            // this with "0".
            IndexStr.Value = string.Format("00{0}000", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
            OnDataChanged();
            // currentStyle is kept so ErrorMessage can switch back from errorStyle when the error
            // clears; if it is null, clearing an error sets the text box style to null.
            currentStyle = DataParameterControls.Controls.Controls.DefaultStyle(indexText);
            if (currentStyle != null)
            {
                indexText.Style = currentStyle;
            }
            errorStyle = DataParameterControls.Controls.Controls.ErrorStyle(this);
            indexText.Visibility = Visibility.Hidden;
            indexCounter.Visibility = Visibility.Visible;
            volConverter = ManagerFactory.VolumeConverter();
        }

        public string IndexCounter
        {
            get { return (string)GetValue(IndexCounterProperty); }
            set { SetValue(IndexCounterProperty, value); }
        }

        public int PulseValue
        {
            get { return (int)GetValue(PulseValueProperty); }
            set { SetValue(PulseValueProperty, value); }
        }

        private void IndexCounterMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            indexText.Visibility = Visibility.Visible;
            indexText.Focus();
            indexCounter.Visibility = Visibility.Hidden;
            // Enters edit mode, seeded with what the display currently shows.
            indexText.Text = indexCounter.Value;
        }

        private void IndexTextKeyDown(object sender, KeyEventArgs e)
        {
            // With Return and invalid text the box stays open with its error shown; other keys
            // fall through to normal text input.
            if (e.Key == Key.Return && ValidateIndex())
            {
                indexText.Visibility = Visibility.Hidden;
                indexCounter.Visibility = Visibility.Visible;
                OnTextChanged();
            }
            else if (e.Key == Key.Escape)
            {
                // Assigning Text raises TextChanged, so the restored value is validated again and
                // copied into IndexStr.
                indexText.Text = oldIndexValue;
                indexText.Visibility = Visibility.Hidden;
                indexCounter.Visibility = Visibility.Visible;
            }
        }

        private void IndexTextTextChanged(object sender, TextChangedEventArgs e)
        {
            // oldIndexValue only moves forward on valid text, so an invalid edit never overwrites
            // the restore point.
            IndexStr.Value = indexText.Text;
            if (!ValidateIndex())
            {
                return;
            }

            oldIndexValue = indexText.Text;
        }

        private void IndexTextLostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box with invalid text keeps it open with the error visible.
            if (!ValidateIndex())
            {
                return;
            }

            indexText.Visibility = Visibility.Hidden;
            errorMessage.Visibility = Visibility.Hidden;
            indexCounter.Visibility = Visibility.Visible;
            OnTextChanged();
        }

        /// <summary>
        /// Returns to display mode whenever visibility flips, except while an index error is
        /// showing.
        /// </summary>
        private void UserControlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (HasError)
            {
                // Keep index error display
                return;
            }

            indexText.Visibility = Visibility.Hidden;
            indexCounter.Visibility = Visibility.Visible;
        }

        private void ErrorMessage(string msg)
        {
            IndexStr.Error = msg;
            errorMessage.Text = msg;
            // A null or empty message clears the error: the message is hidden, HasError becomes
            // false and the normal style returns.
            errorMessage.Visibility = string.IsNullOrEmpty(msg) ? Visibility.Hidden : Visibility.Visible;
            HasError = !string.IsNullOrEmpty(msg);
            indexText.Style = HasError ? errorStyle : currentStyle;
            // Raised by hand because HasError is a plain auto-property.
            OnPropertyChanged("HasError");
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool ValidateIndex()
        {
            if (IndexStr.Value == null)
            {
                return false;
            }
            try
            {
                // Conversion runs first. Any exception is reported as out of range, and the digit
                // rules are skipped. PulseValue itself is only assigned when the text is
                // committed.
                volConverter.PulseValueFromVolume(IndexStr.Value);
            }
            catch
            {
                ErrorMessage(Desktop.Resources.ResxStrings.ERR_CYBLE_INDEX_PULSE_OUT_OF_RANGE);
                return false;
            }

            // With N = indexCounter.NumberOfChars, the text may be at most N+1 characters and
            // nbInt at most N. Without the separator, nbInt must equal the length; with it, nbInt
            // must be exactly length minus one. For N = 5, a 6-character text containing the
            // separator passes only when nbInt is 5.
            int nbInt = IndexStr.Value.GetNumberOfDigits();
            if((IndexStr.Value.Length > indexCounter.NumberOfChars + 1) || (nbInt > indexCounter.NumberOfChars))
            {
                ErrorMessage(String.Format(Desktop.Resources.ResxStrings.ERR_CYBLE_INDEX_WRONG, indexCounter.NumberOfChars));
            }
            else if (!IndexStr.Value.Contains(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator))
            {
                ErrorMessage(nbInt == IndexStr.Value.Length ? null : String.Format(Desktop.Resources.ResxStrings.ERR_CYBLE_INDEX_WRONG, indexCounter.NumberOfChars));
            }
            else if(nbInt + 1 != IndexStr.Value.Length)
            {
                ErrorMessage(IndexStr.Error = String.Format(Desktop.Resources.ResxStrings.ERR_CYBLE_INDEX_WRONG, indexCounter.NumberOfChars));
            }
            else
            {
                ErrorMessage(null);
            }
            // ErrorMessage stores its message in IndexStr.Error, so the result follows whichever
            // branch ran above.
            return IndexStr.Error == null;
        }

        private static void OnDataChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var i = o as IndexCounterControl;
            if (i != null)
            {
                i.OnDataChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnDataChanged()
        {
            if (update)
            {
                return;
            }

            update = true;
            try
            {
                // A null or empty IndexCounter shows "0" and leaves PulseValue untouched.
                if (string.IsNullOrEmpty(IndexCounter))
                {
                    UpdateVolume("0");
                    return;
                }

                CoerceValue(IndexCounterProperty);
                CoerceValue(PulseValueProperty);
                // Caps PulseValue at 7, so 9 becomes 7; the callback this assignment triggers
                // returns at once because update is still true.
                if (PulseValue > 7)
                {
                    PulseValue = 7;
                }
                UpdateVolume(IndexCounter);
            }
            finally
            {
                update = false;
            }
        }

        protected void UpdateVolume(string value)
        {
            IndexStr.Value = value;
            indexCounter.Value = IndexStr.Value;
        }

        /// <summary>
        /// Both callers run this only after ValidateIndex returned true, which already ran the same
        /// conversion on this text.
        /// </summary>
        protected void OnTextChanged()
        {
            indexCounter.Value = indexText.Text;
            IndexStr.Value = indexText.Text;
            // If PulseValue changes, its callback runs OnDataChanged while IndexCounter still
            // holds the old value, which copies that old value (or "0" when empty) back into
            // IndexStr and the display.
            PulseValue = volConverter.PulseValueFromVolume(IndexStr.Value);
            // Restores the new text after that callback; assigning IndexCounter next fires
            // OnDataChanged again if the value changed, refreshing the display.
            IndexStr.Value = indexText.Text;
            IndexCounter = IndexStr.Value;
            // Runs OnDataChanged directly only if the property read back differs from
            // IndexStr.Value.
            if (string.CompareOrdinal(IndexStr.Value, IndexCounter) != 0)
            {
                OnDataChanged();
            }
        }

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
