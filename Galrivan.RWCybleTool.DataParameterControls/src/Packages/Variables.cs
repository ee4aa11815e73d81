/*
 * Declares two attached double properties, X and Y, that any UIElement can carry, each defaulting
 * to 0 and with no change callback.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Packages
{
    using System.Windows;

    public class Variables
    {
        public static readonly DependencyProperty XProperty =
            DependencyProperty.RegisterAttached("X", typeof(double), 
                                                typeof(Variables), new FrameworkPropertyMetadata((double)0, null));

        /// <summary>
        /// The static Set/Get pair named after the property lets XAML set and read it as
        /// Variables.X.
        /// </summary>
        public static void SetX(UIElement element, double value)
        {
            element.SetValue(XProperty, value);
        }

        public static double GetX(UIElement element)
        {
            return (double)element.GetValue(XProperty);
        }

        #region Y property

        /// <summary>
        /// Same pattern as X, for the vertical value.
        /// </summary>
        public static readonly DependencyProperty YProperty =
            DependencyProperty.RegisterAttached("Y", typeof(double), typeof(Variables),
                                                new FrameworkPropertyMetadata((double)0, null));

        public static void SetY(UIElement element, double value)
        {
            element.SetValue(YProperty, value);
        }

        public static double GetY(UIElement element)
        {
            return (double)element.GetValue(YProperty);
        }

        #endregion
    }
}
