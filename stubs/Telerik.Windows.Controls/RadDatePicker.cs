// Stand-in for Telerik UI for WPF (not served by any package registry here): a date picker built
// on the WPF one that raises SelectionChanged when its date changes.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadDatePicker : DatePicker
    {
        public event SelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            SelectionChanged?.Invoke(this, e);
        }
    }
}
