/*
 * Picks a template per item: ViewDataParameter items get the tmpValueTextBox resource, and
 * anything else, or a container that isn't a FrameworkElement, gets null.
 */
using System.Windows.Controls;
using Galrivan.RWCybleTool.Utils.Parameters;
using System.Windows;

namespace Galrivan.RWCybleTool.Desktop.Controls
{
    internal class ParameterValueSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (element == null || item == null)
            {
                return null;
            }

            if (!(item is ViewDataParameter))
            {
                return null;
            }
            // The key is looked up in the container's resource tree, and FindResource throws if it
            // is missing.
            return element.FindResource("tmpValueTextBox") as DataTemplate;
        }
    }
}
