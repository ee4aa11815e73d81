/*
 * A plain ContentControl whose default style is looked up under its own type key.
 */
namespace Galrivan.ClientControl
{
    using System.Windows;
    using System.Windows.Controls;

    public class GalrivanToolTip : ContentControl
    {
        static GalrivanToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GalrivanToolTip), new FrameworkPropertyMetadata(typeof(GalrivanToolTip)));
        }
    }
}
