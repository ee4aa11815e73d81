// Stand-in for Telerik UI for WPF (not served by any package registry here): a date and time
// picker holding its value, shown and typed as text in its culture.
using System;
using System.Globalization;

namespace Telerik.Windows.Controls
{
    public enum DateTimePickerFormat
    {
        Long,
        Short
    }

    public class RadDateTimePicker : RadDatePicker
    {
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        public DateTimePickerFormat DisplayFormat { get; set; }

        /// <summary>
        /// The user cannot change the value; code still can.
        /// </summary>
        public bool IsReadOnly
        {
            get { return !IsHitTestVisible; }
            set { IsHitTestVisible = !value; }
        }

        public DateTime? SelectedValue
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }

        /// <summary>
        /// The value as text in the culture; text that is not a date clears it.
        /// </summary>
        public string DateTimeText
        {
            get { return SelectedValue.HasValue ? SelectedValue.Value.ToString(Culture) : string.Empty; }
            set
            {
                DateTime date;
                SelectedValue = DateTime.TryParse(value, Culture, DateTimeStyles.None, out date) ? date : (DateTime?)null;
            }
        }
    }
}
