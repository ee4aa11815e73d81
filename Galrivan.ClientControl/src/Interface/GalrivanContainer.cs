namespace Galrivan.ClientControl.Interface
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// A tile of GalrivanPanel6: it takes its new State, then sends StateRoutedCommand with itself
    /// as parameter so that the panel lays out again; CloseRoutedCommand asks the panel to remove it.
    /// </summary>
    public class GalrivanContainer : ContentControl, IStatable
    {
        public static readonly RoutedCommand StateRoutedCommand = new RoutedCommand("State", typeof(GalrivanContainer));
        public static readonly RoutedCommand CloseRoutedCommand = new RoutedCommand("Close", typeof(GalrivanContainer));

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(GalrivanContainerDisplayState), typeof(GalrivanContainer),
            new FrameworkPropertyMetadata(GalrivanContainerDisplayState.Thumbnail));

        public GalrivanContainerDisplayState State
        {
            get { return (GalrivanContainerDisplayState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
    }
}
