using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Galrivan.Mcn.Utils.Wpf
{
    /// <summary>
    /// A value shown in a view, with the list it is chosen from, its rule of validity, its error
    /// text, its description and whether it can be edited. Each change is notified to the view.
    /// </summary>
    public class ViewElement<T> : INotifyPropertyChanged, IDataErrorInfo
    {
        private T value;
        private IEnumerable<T> valueList;
        private string error;
        private string description;
        private bool isEnabled;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value; setting it runs the validation rule.
        /// </summary>
        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Validate();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Values offered to the user
        /// </summary>
        public IEnumerable<T> ValueList
        {
            get { return valueList; }
            set
            {
                valueList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rule run on each new value; it may set <see cref="Error"/>.
        /// </summary>
        public Func<T, bool> ValidationRule { get; set; }

        /// <summary>
        /// Error text shown beside the value, null when the value is valid
        /// </summary>
        public string Error
        {
            get { return error; }
            set
            {
                error = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Text describing the value, such as its unit
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether the user can edit the value; not until the editor enables it
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs the validation rule again and notifies the value to the view.
        /// </summary>
        public void RefreshValue()
        {
            Validate();
            OnPropertyChanged(nameof(Value));
        }

        string IDataErrorInfo.this[string columnName]
        {
            get { return columnName == nameof(Value) ? Error : null; }
        }

        /// <summary>
        /// The value of the element
        /// </summary>
        public static implicit operator T(ViewElement<T> element)
        {
            return element.Value;
        }

        private void Validate()
        {
            if (ValidationRule != null)
            {
                ValidationRule(value);
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
