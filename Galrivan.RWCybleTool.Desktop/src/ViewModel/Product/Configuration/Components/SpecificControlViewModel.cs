using System;
using System.ComponentModel;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Helpers;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components
{
    /// <summary>
    /// The editor of one configuration parameter of a meter: set from the value read, it gives the
    /// value to write when it was changed.
    /// </summary>
    public abstract class SpecificControlViewModel : NotifyPropertyChangedBase
    {
        protected IDataParameter dataParameter;

        protected SpecificControlViewModel(ParamReference reference)
        {
            Reference = reference;
        }

        public ParamReference Reference { get; private set; }

        public string Label { get; set; }

        /// <summary>
        /// The meter of the value, once set.
        /// </summary>
        protected ICyble Miu { get; private set; }

        /// <summary>
        /// The value read from the meter.
        /// </summary>
        protected string OldValue
        {
            get { return dataParameter == null ? null : dataParameter.Value; }
        }

        /// <summary>
        /// The value read, as shown.
        /// </summary>
        public abstract string OldValueString { get; }

        public bool IsModified
        {
            get { return dataParameter != null && IsModify(); }
        }

        /// <summary>
        /// Sets the editor from the parameter read (shared with the editors of the same block).
        /// </summary>
        public void Initialize(ICyble miu, IDataParameter parameter)
        {
            Miu = miu;
            dataParameter = parameter;
            InitializeValue(parameter.Current);
            OnPropertyChanged(nameof(OldValueString));
            OnPropertyChanged(nameof(IsModified));
        }

        /// <summary>
        /// Marks the parameter to be written with the edited value, when changed.
        /// </summary>
        public void Apply()
        {
            if (!IsModified)
            {
                return;
            }
            dataParameter.Update = GetValue();
            dataParameter.ToUpdate = true;
        }

        protected abstract void InitializeValue(string value);

        protected virtual bool IsModify()
        {
            return GetValue() != OldValue;
        }

        protected abstract string GetValue();

        public virtual bool CanWrite()
        {
            return dataParameter != null;
        }

        protected void NotifyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsModified));
        }
    }

    /// <summary>
    /// Editor of a parameter as text.
    /// </summary>
    public class DefaultControlViewModel : SpecificControlViewModel
    {
        public DefaultControlViewModel(ParamReference reference)
            : base(reference)
        {
            Value = new ViewElement<string>();
            Value.PropertyChanged += NotifyValueChanged;
        }

        public ViewElement<string> Value { get; private set; }

        public override string OldValueString => OldValue;

        protected override void InitializeValue(string value)
        {
            Value.Value = value;
        }

        protected override string GetValue()
        {
            return Value.Value;
        }
    }

    /// <summary>
    /// Editor of a date and time (type H); the products that keep their values in base 64 get the
    /// bytes of DateConverter.
    /// </summary>
    public class DateTimeHControlViewModel : SpecificControlViewModel
    {
        public DateTimeHControlViewModel()
            : base(ParamReference.Date)
        {
            Date = new ViewElement<DateTime?>();
            Date.PropertyChanged += NotifyValueChanged;
        }

        public ViewElement<DateTime?> Date { get; private set; }

        public override string OldValueString => OldValue;

        protected virtual byte[] DateConverter(DateTime date)
        {
            return DateConverterHelper.ConvertBackTypeH(date);
        }

        protected override void InitializeValue(string value)
        {
            Date.Value = string.IsNullOrEmpty(value) ? (DateTime?)null : DateConverterHelper.GetDate(Miu == null ? null : Miu.ProductProfile, value);
        }

        protected override string GetValue()
        {
            if (Date.Value == null)
            {
                return OldValue;
            }
            var profile = Miu == null ? null : Miu.ProductProfile;
            return profile != null && profile.ParameterValueType == Utils.Product.Display.ParameterValueType.String64
                ? Convert.ToBase64String(DateConverter(Date.Value.Value))
                : Date.Value.Value.ToString();
        }
    }
}
