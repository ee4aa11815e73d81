// Stand-in for Telerik UI for WPF (not served by any package registry here): the XAML namespace
// of its controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
