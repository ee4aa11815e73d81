namespace Galrivan.ClientControl.EventArgs
{
    using System.Windows;

    /// <summary>
    /// Routed event arguments that a handler can use to cancel the action being announced.
    /// </summary>
    public class RoutedEventArgsCancelable : RoutedEventArgs
    {
        public bool Cancel;

        public RoutedEventArgsCancelable(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    public delegate void RoutedEventHandlerCancelable(object sender, RoutedEventArgsCancelable e);
}
