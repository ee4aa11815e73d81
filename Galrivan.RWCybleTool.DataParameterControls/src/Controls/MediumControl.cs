/*
 * Shows medium names from MediumConverter.MediumList in a combo box and converts between the
 * parameter's integer keys and combo positions. InitControl fills the items and two mirror
 * dictionaries in key enumeration order. Example: keys 3 and 7 give indices {3:0, 7:1} and keys
 * {0:3, 1:7}, so a parameter "7" selects position "1", and choosing position 1 sends "7". Incoming
 * values prefer Current and fall back to Value.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Mcn.Utils;
    using Utils.Parameters;
    using Utils;
    using Utils.Converters;

    public class MediumControl : ParamComboBase, IComboControl
    {
        /// <summary>
        /// Parameter key to combo position.
        /// </summary>
        private Dictionary<int, int> indices;
        /// <summary>
        /// Combo position to parameter key; the inverse of indices.
        /// </summary>
        private Dictionary<int, int> keys;

        public MediumControl(bool dlg = false)
            : base(dlg)
        {
            InitControl(this);
        }

        protected override string ClassName() => nameof(MediumControl);

        /// <summary>
        /// Returns an empty string for empty input or for a key not in the list, which leaves the
        /// combo with no matching position.
        /// </summary>
        private string ConvertKeyToIndex(string key)
        {
            var index = Utils.IntConverter(key);
            return !string.IsNullOrEmpty(key) && indices.ContainsKey(index)
                ? indices[index].ToString(CultureInfo.CurrentCulture)
                : string.Empty;
        }

        protected override string ParamToValue()
        {
            var key = base.ParamToValue();
            return ConvertKeyToIndex(key);
        }

        protected override void ParameterChanged(string property)
        {
            UpdateInternalTry(ParameterChangedTry, property, nameof(ParameterChanged));
        }

        private void ParameterChangedTry(string property)
        {
            if (string.CompareOrdinal(property, NameOf<ViewDataParameter>.Property(model => model.IsEnabled)) == 0)
            {
                IsEnabled = param.IsEnabled;
            }

            // Current is preferred unless it is exactly the empty string; a null Current is passed
            // on and turns into an empty selection.
            var val = ((DataParameter)param).Current != string.Empty ? ((DataParameter)param).Current : ((DataParameter)param).Value;
            Value = ConvertKeyToIndex(val);

        }

        private void UpdateParamTry()
        {
            // An empty selection or an unknown position sends an empty string to the parameter.
            var index = Utils.IntConverter(Value);
            var convertedValue = string.IsNullOrEmpty(Value) || !keys.ContainsKey(index)
                ? string.Empty
                : keys[index].ToString(CultureInfo.CurrentCulture);
            param.SendUpdate(convertedValue);
        }

        protected override void UpdateParam()
        {
            if (param == null)
            {
                return;
            }

            UpdateTry(UpdateParamTry);
        }

        /// <summary>
        /// The item order and both maps come from the dictionary's key enumeration order, so combo
        /// positions depend on that order.
        /// </summary>
        internal void InitControl(IComboControl ctrl)
        {
            var converter = MediumConverter.Converter();
            var dictionary = converter.MediumList();
            indices = new Dictionary<int, int>();
            keys = new Dictionary<int, int>();
            var i = 0;
            foreach (var key in dictionary.Keys)
            {
                ctrl.Items.Add(dictionary[key]);
                indices[key] = i;
                keys[i] = key;
                i++;
            }
        }

    }
}
