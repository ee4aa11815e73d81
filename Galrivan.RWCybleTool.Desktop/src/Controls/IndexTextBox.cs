/*
 * Adds to TextBox a ValidateText dependency property holding a Predicate<object>. The static
 * constructor registers the property key before any instance exists, and the wrapper reads and
 * writes it through GetValue/SetValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Galrivan.RWCybleTool.Desktop.Controls
{
    internal class IndexTextBox : TextBox
    {
        #region Dependency Properties

        #region ValidateText Property

        public static DependencyProperty ValidateTextProperty;
        public Predicate<object> ValidateText
        {
            get
            {
                return (Predicate<object>)GetValue(ValidateTextProperty);
            }
            set
            {
                SetValue(ValidateTextProperty, value);
            }
        }

        #endregion ValidateText Property

        #endregion Dependency Properties

        #region Constructor/Destructor
        static IndexTextBox()
        {
            // Registered as an attached property with TextBox as owner, so the key can also be set
            // on plain TextBox elements.
            ValidateTextProperty = DependencyProperty.RegisterAttached("ValidateText", typeof(Predicate<Object>), typeof(TextBox));
        }
        #endregion Constructor/Destructor
    }
}
