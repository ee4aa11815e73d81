/*
 * Edits a date-time parameter as free text in a text box placed next to a "now" check box.
 * Checking the box makes the value the literal key "now" instead of the typed text. ConvertValue
 * parses typed text and writes it back in a standard form. Text that fails to parse sets HasError,
 * and a bound popup then shows a sample of the expected format. User edits go out through
 * UpdateTry and InputChangedCmd, and parameter changes come in through ParameterChanged; both
 * paths end by setting Value.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using ClientControl;
    using Galrivan.Mcn.Utils;
    using Utils.Parameters;
    using Utils;
    using Utils.Resources;

    /// <summary>
    ///     DateTimeBasicControl Control
    /// </summary>
    /// <seealso cref="DataParameterControls.Controls.ParamControlBase" />
    public class DateTimeBasicControl : ParamControlBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The getter returns this key whenever the box is checked, and the setter compares it
        /// ordinally, so only the exact lowercase text "now" selects the check box; "Now" is parsed
        /// as a date.
        /// </summary>
        private const string NowKey = "now";
        /// <summary>
        /// Captured once so Validate can restore it after an error; it may be null, and then the
        /// text box keeps its theme style.
        /// </summary>
        private readonly Style currentStyle;
        /// <summary>
        /// Used while an error is shown; when it is null, Validate falls back to currentStyle.
        /// </summary>
        private readonly Style errorStyle;
        /// <summary>
        /// True only while the "now" branch of the Value setter writes the current time into the
        /// box; DateTimePickerOnLostFocus returns at once while it is set.
        /// </summary>
        private bool changing;

        /// <summary>
        ///     Defines the dateTimePicker
        /// </summary>
        protected internal readonly TextBox dateTimePicker;

        /// <summary>
        ///     Defines the nowBox
        /// </summary>
        protected internal readonly CheckBox nowBox;
        /// <summary>
        /// Created in InitializePopup; Validate writes to it, so nothing may call Validate before
        /// the constructor has run InitializePopup.
        /// </summary>
        private TextBlock errorMessage;

        /// <summary>
        /// The popup's IsOpen is bound to this; only Validate raises PropertyChanged for it, so
        /// setting it directly does not open or close the popup.
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// When empty, parsing uses DateTime.Parse and output uses the culture's default ToString;
        /// otherwise ParseExact with the current culture and ToString(Format). Validate also uses
        /// it to build the sample text.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DateTimeBasicControl" /> class.
        /// </summary>
        /// <param name="dlgView">The dlgView<see cref="bool" />.</param>
        /// <param name="update">The update<see cref="bool" />.</param>
        public DateTimeBasicControl(bool dlgView = false, bool update = true) : base(dlgView, update)
        {
            dateTimePicker = new TextBox
            {
                MinWidth = 150,
                MaxWidth = 150
            };
            nowBox = new CheckBox();
            var nowcStyle = nowBox.DefaultStyle();
            if (nowcStyle != null)
            {
                nowBox.Style = nowcStyle;
            }

            nowBox.Content = ResxStrings.Now;
            nowBox.Margin = new Thickness(15, 0, 5, 0);
            // When the control is not in update mode the text can be read but not edited.
            dateTimePicker.IsReadOnly = !update;
            // A new CheckBox is unchecked, so the text box starts enabled.
            dateTimePicker.IsEnabled = !nowBox.IsChecked.GetValueOrDefault();

            currentStyle = dateTimePicker.DefaultStyle();
            if (currentStyle != null)
            {
                dateTimePicker.Style = currentStyle;
            }

            dateTimePicker.VerticalAlignment = VerticalAlignment.Center;

            // May be null; Validate handles that by falling back to currentStyle.
            errorStyle = dateTimePicker.ErrorStyle();
            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Stretch};
            stackPanel.Children.Add(dateTimePicker);
            stackPanel.Children.Add(nowBox);
            Children.Add(stackPanel);
            // Must run before any handler below can fire, because those handlers call Validate,
            // which uses errorMessage.
            InitializePopup();

            // Text is checked and sent only when focus leaves the box, not on each keystroke.
            dateTimePicker.LostFocus += DateTimePickerOnLostFocus;
            // Both events go to one handler, which reads IsChecked to tell them apart.
            nowBox.Checked += NowBoxOnChecked;
            nowBox.Unchecked += NowBoxOnChecked;
        }

        /// <summary>
        /// Builds the error popup next to the text box; its IsOpen follows HasError through the
        /// binding below, and StaysOpen false lets an outside click close it.
        /// </summary>
        private void InitializePopup()
        {
            var popup = new Popup
            {
                StaysOpen = false,
                Placement = PlacementMode.Left,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Fade
            };
            // Resolved through INotifyPropertyChanged on this control, which is why Validate
            // raises "HasError" after each change.
            popup.SetBinding(Popup.IsOpenProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("HasError")
            });
            popup.PlacementTarget = dateTimePicker;
            var tooltip = new GalrivanToolTip
            {
                FlowDirection = FlowDirection.RightToLeft
            };
            var grid = new Grid
            {
                Margin = new Thickness(5)
            };
            // Fixed at 170 wide with wrapping, so long sample messages wrap onto more lines
            // instead of widening the popup.
            errorMessage = new TextBlock
            {
                Margin = new Thickness(5),
                TextWrapping = TextWrapping.Wrap,
                Width = 170,
                MaxWidth = 170,
                TextAlignment = TextAlignment.Left
            };
            errorMessage.Style = errorMessage.DefaultStyle();
            grid.Children.Add(errorMessage);
            tooltip.Content = grid;
            popup.Child = tooltip;
            Children.Add(popup);
        }

        /// <summary>
        /// Returns the date in normalized text form, or an empty string on failure, so callers test
        /// the result for emptiness. Empty input without isNow gives an empty string at once. With
        /// isNow the input is ignored and Utils.Now() is formatted.
        /// </summary>
        private string ConvertValue(string value, bool isNow = false)
        {
            if (string.IsNullOrEmpty(value) && !isNow)
            {
                return string.Empty;
            }

            var error = false;
            // Also the value formatted on the isNow path, since no parse then replaces it.
            var d = Utils.Now();
            if (!isNow)
            {
                try
                {
                    // Exact Format first when set; otherwise the free culture parse.
                    d = string.IsNullOrEmpty(Format)
                        ? DateTime.Parse(value)
                        : DateTime.ParseExact(value, Format, Thread.CurrentThread.CurrentCulture);
                }
                catch (FormatException)
                {
                    error = true;
                }
            }
            // A second chance with the free culture parse, for text the exact Format rejects.
            if (error && !string.IsNullOrEmpty(Format))
            {
                try
                {
                    d = DateTime.Parse(value);
                    error = false;
                }
                catch (FormatException)
                {
                    error = true;
                }
            }

            // An empty string is the failure signal, so a failed parse cannot be told apart from
            // empty input by the result alone.
            if (error)
            {
                return string.Empty;
            }

            return !string.IsNullOrEmpty(Format)
                ? d.ToString(Format)
                : d.ToString();
        }

        /// <summary>
        /// Three outcomes: an empty box clears the error and sends nothing; unparseable text shows
        /// the error and sends nothing; valid text is sent and the error cleared.
        /// </summary>
        private void DateTimePickerOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if (changing)
            {
                return;
            }

            // Clearing the box therefore never pushes an empty value to the parameter.
            if (string.IsNullOrEmpty(dateTimePicker.Text))
            {
                Validate(false);
                return;
            }

            if (string.IsNullOrEmpty(ConvertValue(dateTimePicker.Text)))
            {
                Validate(true);
                return;
            }

            // Sends the raw text; InputChangedCmd then sets Value, which runs ConvertValue again
            // and replaces the text with its normalized form.
            OnDateTimeChanged();
            Validate(false);
        }

        /// <summary>
        /// Returns early when there is no parameter or internalUpdate is set, as it is while Reset
        /// writes Value.
        /// </summary>
        protected internal void NowBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            if (param == null || internalUpdate)
            {
                return;
            }

            // Toggling the box always clears any parse error, since the typed text no longer
            // decides the value.
            Validate(false);
            // Unchecking sends Value, which now reads the text box; after a "now" selection the
            // box holds the time written by the setter, so that time is sent.
            UpdateTry(InputChangedCmd, nowBox.IsChecked.GetValueOrDefault() ? NowKey : Value);
            dateTimePicker.IsEnabled = !nowBox.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        ///     The ClassName.
        /// </summary>
        /// <returns>The <see cref="string" />.</returns>
        protected override string ClassName() => nameof(DateTimeBasicControl);

        /// <summary>
        ///     The Validate.
        /// </summary>
        /// <param name="error">The error<see cref="bool" />.</param>
        /// <returns>The <see cref="bool" />.</returns>
        protected bool Validate(bool error)
        {
            // Example: with Format "HH:mm", an error shows the format sample filled with the
            // current time in that form, and a false argument empties the message.
            HasError = error;
            // With no error style available, an error leaves the normal style in place and only
            // the popup signals it.
            dateTimePicker.Style = error ? errorStyle ?? currentStyle : currentStyle;
            var time = string.IsNullOrEmpty(Format)
                ? DateTime.Now.ToString()
                : DateTime.Now.ToString(Format);
            errorMessage.Text = HasError
                ? string.Format(ResxStrings.DateTimeSampleFormat, time)
                : string.Empty;
            // Lets the IsOpen binding open or close the popup.
            OnPropertyChanged("HasError");

            return !error;
        }

        /// <summary>
        ///     The OnDateTimeChanged.
        /// </summary>
        protected virtual void OnDateTimeChanged()
        {
            // Same guard as NowBoxOnChecked, so programmatic Value writes under internalUpdate are
            // not echoed back.
            if (param == null || internalUpdate)
            {
                return;
            }

            UpdateTry(InputChangedCmd, Value);
        }

        /// <summary>
        ///     The ParameterChanged.
        /// </summary>
        /// <param name="property">The property<see cref="string" />.</param>
        protected override void ParameterChanged(string property)
        {
            // Runs ParameterChangedTry through the base's UpdateInternalTry wrapper, passing the
            // method name.
            UpdateInternalTry(ParameterChangedTry, property, nameof(ParameterChanged));
        }

        /// <summary>
        ///     The ParameterChangedTry.
        /// </summary>
        /// <param name="property">The property<see cref="string" />.</param>
        protected void ParameterChangedTry(string property)
        {
            // Picks the source by mode: the dialog view always takes Current; update mode takes
            // Update only when that property changed; read mode takes Value only when that
            // property changed. Other changes are ignored. Both casts need param to be a
            // DataParameter.
            if (dlgView)
            {
                Value = ((DataParameter)param).Current;
                return;
            }

            if (update)
            {
                if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.Update), property) == 0)
                {
                    Value = param.Update;
                    return;
                }
            }

            if (!update)
            {
                if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.Value), property) == 0)
                {
                    Value = ((DataParameter)param).Value;
                }
            }
        }

        /// <summary>
        ///     The Reset.
        /// </summary>
        public override void Reset()
        {
            // The guard keeps the Unchecked event that Value raises from sending anything; the
            // empty value also clears any shown error.
            internalUpdate = true;
            Value = string.Empty;
            internalUpdate = false;
        }

        /// <summary>
        ///     The InputChangedCmd.
        /// </summary>
        /// <param name="txt">The txt<see cref="string" />.</param>
        protected virtual void InputChangedCmd(string txt)
        {
            // Value is set first so the box shows the normalized text before UpdateParam runs.
            Value = txt;
            UpdateParam();
        }

        /// <summary>
        ///     The Value.
        /// </summary>
        public override string Value
        {
            // Returns the raw box text, which has not been parsed again, unless the check box is
            // on.
            get => nowBox.IsChecked.GetValueOrDefault() ? NowKey : dateTimePicker.Text;
            set
            {
                if (string.CompareOrdinal(NowKey, value) == 0)
                {
                    changing = true;
                    // Formats Utils.Now() with Format, or with the default form when Format is
                    // empty.
                    dateTimePicker.Text = ConvertValue(null,true);
                    dateTimePicker.IsEnabled = false;
                    // Raises Checked, so NowBoxOnChecked runs unless param is null or
                    // internalUpdate is set.
                    nowBox.IsChecked = true;
                    changing = false;
                }
                else
                {
                    // Only empty input clears the error here; non-empty text that fails to convert
                    // leaves the box empty without flagging an error.
                    if (string.IsNullOrEmpty(value))
                    {
                        Validate(false);
                    }
                    dateTimePicker.Text = ConvertValue(value);
                    dateTimePicker.IsEnabled = true;
                    nowBox.IsChecked = false;
                }
            }
        }

        /// <summary>
        ///     Defines the DateValueStr.
        /// </summary>
        private static readonly string DateValueStr =
            NameOf<DateTimeBasicControl>.Property(v => v.DateValue);

        /// <summary>
        /// Runs when DateValue changes, including through a binding, which skips the CLR setter; it
        /// copies the new string into Value.
        /// </summary>
        private static void OnDateTimeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is DateTimeBasicControl control)
            {
                control.Value = control.DateValue;
            }
        }

        /// <summary>
        ///     Defines the DateValueProperty.
        /// </summary>
        public static readonly DependencyProperty DateValueProperty = DependencyProperty.Register(
            DateValueStr, typeof(string),
            typeof(DateTimeBasicControl),
            new UIPropertyMetadata(null, OnDateTimeChanged));

        /// <summary>
        ///     Gets or sets the DateValue.
        /// </summary>
        public string DateValue
        {
            get => (string)GetValue(DateValueProperty);
            set
            {
                // Setting through this CLR setter writes Value directly, then SetValue triggers
                // the callback, which writes Value again if the stored value changed.
                Value = value;
                SetValue(DateValueProperty, value);
            }
        }

        /// <summary>
        ///     Gets a value indicating whether IsChecked.
        /// </summary>
        public bool IsChecked => nowBox.IsChecked.GetValueOrDefault();

        /// <summary>
        /// The raw box text, which may differ from Value when the check box is on.
        /// </summary>
        public string Text => dateTimePicker.Text; 
        
        /// <summary>
        /// Raised only for "HasError", which feeds the popup binding.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
