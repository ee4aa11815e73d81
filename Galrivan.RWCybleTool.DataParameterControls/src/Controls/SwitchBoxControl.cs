/*
 * Replaces the CheckControl content with a ToggleCheckBox inside a horizontal panel. Three
 * dependency properties, CheckedText, UncheckedText and WidthElement, are forwarded to the toggle
 * by their change callbacks. FontSize and FontWeight read and write the toggle directly. Clicks go
 * to the base CheckOnClick handler, and UpdateSwitched sets the state from code.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Galrivan.Mcn.Utils;

    /// <summary>
    ///     SwitchBoxControl.
    /// </summary>
    /// <seealso cref="DataParameterControls.Controls.CheckControl" />
    public class SwitchBoxControl : CheckControl
    {
        /// <summary>
        ///     The ClassName.
        /// </summary>
        /// <returns>The <see cref="string" />.</returns>
        protected override string ClassName() => nameof(SwitchBoxControl);

        private static readonly string CheckedTextStr =
            NameOf<SwitchBoxControl>.Property(v => v.CheckedText);

        public static readonly DependencyProperty CheckedTextProperty = DependencyProperty.Register(CheckedTextStr,
            typeof(string), typeof(SwitchBoxControl), new UIPropertyMetadata(null, OnCheckedTextChanged));

        private static void
            OnCheckedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the constructor always assigns a ToggleCheckBox to check.
            if (d is SwitchBoxControl switchControl)
            {
                ((ToggleCheckBox)switchControl.check).CheckedText = switchControl.CheckedText;
            }
        }

        public string CheckedText
        {
            get => (string)GetValue(CheckedTextProperty);
            set => SetValue(CheckedTextProperty, value);
        }

        private static readonly string UncheckedTextStr =
            NameOf<SwitchBoxControl>.Property(v => v.UncheckedText);

        public static readonly DependencyProperty UncheckedTextProperty = DependencyProperty.Register(UncheckedTextStr,
            typeof(string), typeof(SwitchBoxControl), new UIPropertyMetadata(null, OnUncheckedTextChanged));

        private static void
            OnUncheckedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SwitchBoxControl switchControl)
            {
                ((ToggleCheckBox)switchControl.check).UncheckedText = switchControl.UncheckedText;
            }
        }

        public string UncheckedText
        {
            get => (string)GetValue(UncheckedTextProperty);
            set => SetValue(UncheckedTextProperty, value);
        }

        private static readonly string WidthElementStr =
            NameOf<SwitchBoxControl>.Property(v => v.WidthElement);

        public static readonly DependencyProperty WidthElementProperty = DependencyProperty.Register(WidthElementStr,
            typeof(double), typeof(SwitchBoxControl), new UIPropertyMetadata(0.0, OnWidthElementChanged));

        private static void
            OnWidthElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SwitchBoxControl switchControl)
            {
                // The callback runs only when the value changes, so the 0.0 default is never
                // applied to the toggle; only an explicit different width is.
                switchControl.check.Width = switchControl.WidthElement;
            }
        }

        public double WidthElement
        {
            get => (double)GetValue(WidthElementProperty);
            set => SetValue(WidthElementProperty, value);
        }

        /// <summary>
        /// Stores nothing itself; as a plain CLR property it cannot be the target of a binding or a
        /// style setter.
        /// </summary>
        public double FontSize
        {
            get => check.FontSize;
            set => check.FontSize = value;
        }

        /// <summary>
        /// Like FontSize, a pass-through to the toggle that holds no value of its own.
        /// </summary>
        public FontWeight FontWeight
        {
            get => check.FontWeight;
            set => check.FontWeight = value;
        }

        public SwitchBoxControl()
            : this(false)
        {
        }

        public SwitchBoxControl(bool dlgView)
            : base(dlgView, false)
        {
            // Drops whatever the base constructor added, so only the toggle built here is shown.
            Children.Clear();
            check = new ToggleCheckBox
            {
                FontWeight = FontWeights.Normal
            };
            // A null default style leaves the toggle's theme style in place.
            var sStyle = check.DefaultStyle();
            if (sStyle != null)
            {
                check.Style = sStyle;
            }

            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            Children.Add(stackPanel);
            stackPanel.Children.Add(check);

            // Only Click is wired, so user clicks reach CheckOnClick.
            check.Click += CheckOnClick;
        }
        /// <summary>
        /// Setting IsChecked from code does not raise Click, so this changes the display without
        /// running CheckOnClick.
        /// </summary>
        protected internal void UpdateSwitched(bool value)
        {
            check.IsChecked = value;
        }

    }
}
