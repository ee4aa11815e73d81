/*
 * Check box subclass that owns attached dependency properties describing its on/off look: a text
 * for each state, a toggle width, and foreground and background brushes for the checked state, the
 * unchecked state and the toggle itself. Each property is registered with RegisterAttached, so the
 * static Set/Get pairs can store it on any UIElement, not only on a ToggleCheckBox. The texts and
 * the width also get instance wrappers that read and write the same property on this box. Defaults
 * live in the metadata, so an element that never sets a value reads the default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    public class ToggleCheckBox : CheckBox
    {
        #region CheckedText
        /// <summary>
        /// Registered as attached with owner ToggleCheckBox; an element with no value of its own
        /// reads "ON".
        /// </summary>
        public static readonly DependencyProperty CheckedTextProperty =
            DependencyProperty.RegisterAttached("CheckedText", typeof(string), typeof(ToggleCheckBox),
                                                new FrameworkPropertyMetadata("ON"));

        /// <summary>
        /// Instance wrapper over CheckedTextProperty, equivalent to calling SetCheckedText or
        /// GetCheckedText on this box.
        /// </summary>
        public string CheckedText
        {
            get { return (string)GetValue(CheckedTextProperty); }
            set { SetValue(CheckedTextProperty, value); }
        }

        /// <summary>
        /// Static accessor pair used for the attached form, for example when XAML sets
        /// ToggleCheckBox.CheckedText on another element.
        /// </summary>
        public static void SetCheckedText(UIElement element, string value)
        {
            element.SetValue(CheckedTextProperty, value);
        }

        public static string GetCheckedText(UIElement element)
        {
            return (string)element.GetValue(CheckedTextProperty);
        }
        #endregion

        #region UncheckedText
        /// <summary>
        /// Same pattern as CheckedTextProperty, with "OFF" as the default text.
        /// </summary>
        public static readonly DependencyProperty UncheckedTextProperty =
            DependencyProperty.RegisterAttached("UncheckedText", typeof(string), typeof(ToggleCheckBox),
                                                new FrameworkPropertyMetadata("OFF"));

        /// <summary>
        /// Instance wrapper over UncheckedTextProperty for use directly on a ToggleCheckBox.
        /// </summary>
        public string UncheckedText
        {
            get { return (string)GetValue(UncheckedTextProperty); }
            set { SetValue(UncheckedTextProperty, value); }
        }

        public static void SetUncheckedText(UIElement element, string value)
        {
            element.SetValue(UncheckedTextProperty, value);
        }

        public static string GetUncheckedText(UIElement element)
        {
            return (string)element.GetValue(UncheckedTextProperty);
        }
        #endregion

        /// <summary>
        /// Width stored as a double, defaulting to 20.0; the literal must stay a double, because a
        /// default whose type differs from the registered typeof(double) makes registration throw.
        /// </summary>
        public static readonly DependencyProperty ToggleWidthProperty =
            DependencyProperty.RegisterAttached("ToggleWidth", typeof(double), typeof(ToggleCheckBox),
                                                new FrameworkPropertyMetadata(20.0));

        /// <summary>
        /// Reads the property through GetValue and unboxes it, so it always yields a number, never
        /// null.
        /// </summary>
        public double ToggleWidth
        {
            get { return (double)GetValue(ToggleWidthProperty); }
            set { SetValue(ToggleWidthProperty, value); }
        }

        public static void SetToggleWidth(UIElement element, double value)
        {
            element.SetValue(ToggleWidthProperty, value);
        }

        public static double GetToggleWidth(UIElement element)
        {
            return (double)element.GetValue(ToggleWidthProperty);
        }

        /// <summary>
        /// Has only static accessors and no instance property, so even on a ToggleCheckBox it is
        /// set through the attached form; defaults to Brushes.White.
        /// </summary>
        public static readonly DependencyProperty CheckedForegroundProperty =
            DependencyProperty.RegisterAttached("CheckedForeground", typeof(Brush), typeof(ToggleCheckBox),
                                                new PropertyMetadata(Brushes.White));

        public static void SetCheckedForeground(UIElement element, Brush value)
        {
            element.SetValue(CheckedForegroundProperty, value);
        }

        public static Brush GetCheckedForeground(UIElement element)
        {
            return (Brush)element.GetValue(CheckedForegroundProperty);
        }

        /// <summary>
        /// Counterpart of CheckedForegroundProperty for the unchecked state, defaulting to
        /// Brushes.Gray.
        /// </summary>
        public static readonly DependencyProperty UncheckedForegroundProperty =
            DependencyProperty.RegisterAttached("UncheckedForeground", typeof(Brush), typeof(ToggleCheckBox),
                                                new PropertyMetadata(Brushes.Gray));

        public static void SetUncheckedForeground(UIElement element, Brush value)
        {
            element.SetValue(UncheckedForegroundProperty, value);
        }

        public static Brush GetUncheckedForeground(UIElement element)
        {
            return (Brush)element.GetValue(UncheckedForegroundProperty);
        }

        /// <summary>
        /// Default brush is a vertical gradient from top (0,0) to bottom (0,1) through shades of
        /// blue; the two stops at offset 0.5 give a hard colour step at mid-height instead of a
        /// blend. One brush instance is created here and serves as the default for every element
        /// without its own value.
        /// </summary>
        public static readonly DependencyProperty CheckedBackgroundProperty =
            DependencyProperty.RegisterAttached("CheckedBackground", typeof(Brush), typeof(ToggleCheckBox),
                                                new PropertyMetadata(new LinearGradientBrush
                                                {
                                                    EndPoint = new Point(0, 1),
                                                    StartPoint = new Point(0, 0),
                                                    GradientStops = new GradientStopCollection
                                                    {
                                                        new GradientStop(Color.FromRgb(0, 96, 182), 0),
                                                        new GradientStop(Color.FromRgb(0, 116, 224), 0.1),
                                                        new GradientStop(Color.FromRgb(0, 123, 237), 0.5),
                                                        new GradientStop(Color.FromRgb(0, 131, 251), 0.5),
                                                        new GradientStop(Color.FromRgb(0, 132, 255), 1)
                                                    }
                                                }));

        /// <summary>
        /// Setting a brush here replaces the shared gradient default only for the given element.
        /// </summary>
        public static void SetCheckedBackground(UIElement element, Brush value)
        {
            element.SetValue(CheckedBackgroundProperty, value);
        }

        public static Brush GetCheckedBackground(UIElement element)
        {
            return (Brush)element.GetValue(CheckedBackgroundProperty);
        }

        /// <summary>
        /// Built like CheckedBackgroundProperty, with greys running from darker at the top to
        /// near-white at the bottom and the same hard step at 0.5.
        /// </summary>
        public static readonly DependencyProperty UncheckedBackgroundProperty =
            DependencyProperty.RegisterAttached("UncheckedBackground", typeof(Brush), typeof(ToggleCheckBox),
                                                new PropertyMetadata(new LinearGradientBrush
                                                {
                                                    EndPoint = new Point(0, 1),
                                                    StartPoint = new Point(0, 0),
                                                    GradientStops = new GradientStopCollection
                                                    {
                                                        new GradientStop(Color.FromRgb(181, 181, 181), 0),
                                                        new GradientStop(Color.FromRgb(222, 222, 222), 0.1),
                                                        new GradientStop(Color.FromRgb(238, 238, 238), 0.5),
                                                        new GradientStop(Color.FromRgb(250, 250, 250), 0.5),
                                                        new GradientStop(Color.FromRgb(254, 254, 254), 1)
                                                    }
                                                }));

        public static void SetUncheckedBackground(UIElement element, Brush value)
        {
            element.SetValue(UncheckedBackgroundProperty, value);
        }

        public static Brush GetUncheckedBackground(UIElement element)
        {
            return (Brush)element.GetValue(UncheckedBackgroundProperty);
        }

        /// <summary>
        /// Three-stop vertical gradient from light grey through a darker band at offset 0.1 to
        /// near-white at the bottom; with no repeated offset it has no hard step.
        /// </summary>
        public static readonly DependencyProperty ToggleBackgroundProperty =
            DependencyProperty.RegisterAttached("ToggleBackground", typeof(Brush), typeof(ToggleCheckBox),
                                                new PropertyMetadata(new LinearGradientBrush
                                                {
                                                    EndPoint = new Point(0, 1),
                                                    StartPoint = new Point(0, 0),
                                                    GradientStops = new GradientStopCollection
                                                    {
                                                        new GradientStop(Color.FromRgb(240, 240, 240), 0),
                                                        new GradientStop(Color.FromRgb(205, 205, 205), 0.1),
                                                        new GradientStop(Color.FromRgb(251, 251, 251), 1)
                                                    }
                                                }));

        /// <summary>
        /// As with the other brush accessors, the value is stored per element and
        /// GetToggleBackground returns the metadata default until one is set.
        /// </summary>
        public static void SetToggleBackground(UIElement element, Brush value)
        {
            element.SetValue(ToggleBackgroundProperty, value);
        }

        public static Brush GetToggleBackground(UIElement element)
        {
            return (Brush)element.GetValue(ToggleBackgroundProperty);
        }
    }
}
