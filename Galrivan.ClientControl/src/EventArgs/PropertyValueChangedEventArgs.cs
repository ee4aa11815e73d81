/*
 * Carries the old and new values of a changed property in a routed event, as two public fields set
 * once by the constructor.
 */
namespace Galrivan.ClientControl.EventArgs
{
    using System.Windows;

    public class PropertyValueChangedEventArgs : RoutedEventArgs
    {
        public object OldValue;
        public object NewValue;

        public PropertyValueChangedEventArgs(RoutedEvent routedEvent, object oldValue, object newValue)
            : base(routedEvent)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
    }
}
