/*
 * Shows the version names from DsmrVersionConverter.DsmrList in a combo box and converts between
 * the parameter's integer keys and combo positions. InitControl fills the items and two mirror
 * dictionaries, indices (key to position) and keys (position to key), in key enumeration order.
 * Incoming values come from the base ParamToValue. Outgoing positions go back to keys through
 * SendUpdate.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System.Collections.Generic;
    using System.Globalization;
    using Mcn.Utils;
    using Utils.Parameters;
    using Utils;
    using Utils.Converters;

    public class NormVersionControl : ParamComboBase, IComboControl
    {
        private Dictionary<int, int> indices;
        private Dictionary<int, int> keys;

        public NormVersionControl(bool dlg = false)
            : base(dlg)
        {
            InitControl(this);
        }

        protected override string ClassName() => nameof(NormVersionControl);

        /// <summary>
        /// Returns an empty string for empty input or for a key not in the list.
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

            // Runs for every property change, not just value changes, so an enable change also
            // resyncs the selection.
            Value = ParamToValue();
        }

        private void UpdateParamTry()
        {
            var index = Utils.IntConverter(Value);
            // An empty selection or an unknown position sends an empty string.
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
        /// Combo positions follow the dictionary's key enumeration order; for example, keys 2 and 5
        /// map to positions 0 and 1.
        /// </summary>
        internal void InitControl(IComboControl ctrl)
        {
            var dictionary = DsmrVersionConverter.Converter().DsmrList();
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
