namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Mcn.Utils;
    using Utils.Parameters;
    using Utils;
    using Utils.Converters;

    /// <summary>
    ///     M-Bus Default Frame Version Control
    /// </summary>
    public class MBusDefaultFrameVersionControl : ParamComboBase, IComboControl
    {
        /// <summary>
        /// Maps a converter key to its position in the combo list; filled together with keys so the
        /// two stay exact inverses.
        /// </summary>
        private Dictionary<int, int> indices;
        /// <summary>
        /// Maps a combo position back to its converter key; the reverse of indices.
        /// </summary>
        private Dictionary<int, int> keys;
        private IMBusDefaultFrameVersionConverter mBusDefaultFrameVersionConverter;

        /// <summary>
        ///     The M-BusDefaultFrameVersionControl.
        /// </summary>
        /// <param name="dlg">The dlg<see cref="bool" /></param>
        public MBusDefaultFrameVersionControl(bool dlg = false)
            : base(dlg)
        {
            InitControl(this);
        }

        /// <summary>
        ///     The ClassName.
        /// </summary>
        /// <returns>The <see cref="string" />.</returns>
        protected override string ClassName() => nameof(MBusDefaultFrameVersionControl);

        /// <summary>
        ///     The ConvertKeyToIndex.
        /// </summary>
        /// <param name="key">The key<see cref="string" />.</param>
        /// <returns>The <see cref="string" />.</returns>
        private string ConvertKeyToIndex(string key)
        {
            // The parameter holds the version text, not its key, so the key is found by matching
            // the dictionary value.
            var mBusDictionary = MBusDefaultFrameVersionConverter.Converter().MBusVersionList();
            var index = 0;
            // If several entries share the same text, the last match wins; with no match index
            // stays 0.
            foreach (var pair in mBusDictionary.Where(pair => pair.Value == key))
            {
                index = pair.Key;
            }

            // An empty key gives an empty value, which leaves the combo with no selection.
            return !string.IsNullOrEmpty(key) && indices.ContainsKey(index)
                ? indices[index].ToString(CultureInfo.CurrentCulture)
                : string.Empty;
        }

        /// <summary>
        ///     The ParamToValue.
        /// </summary>
        /// <returns>The <see cref="string" />.</returns>
        protected override string ParamToValue()
        {
            var key = base.ParamToValue();
            return ConvertKeyToIndex(key);
        }

        /// <summary>
        ///     The ParameterChanged.
        /// </summary>
        /// <param name="property">The property<see cref="string" />.</param>
        protected override void ParameterChanged(string property)
        {
            UpdateInternalTry(ParameterChangedTry, property, nameof(ParameterChanged));
        }

        /// <summary>
        ///     The ParameterChangedTry.
        /// </summary>
        /// <param name="property">The property<see cref="string" />.</param>
        private void ParameterChangedTry(string property)
        {
            if (string.CompareOrdinal(property, NameOf<ViewDataParameter>.Property(model => model.IsEnabled)) == 0)
            {
                IsEnabled = param.IsEnabled;
            }

            // Always refreshes the selection as the view shows the parameter, whatever property
            // changed, so enabling and value changes both resync the combo.
            Value = ParamToValue();
        }

        private void UpdateParamTry()
        {
            var index = Utils.IntConverter(Value);
            // An empty or out-of-range selection sends an empty string rather than failing the
            // lookup.
            var convertedValue = string.IsNullOrEmpty(Value) || !keys.ContainsKey(index)
                ? string.Empty
                : keys[index].ToString(CultureInfo.CurrentCulture);
            param.SendUpdate(convertedValue);

            var mBusDictionary = mBusDefaultFrameVersionConverter.MBusVersionList();
            // Compares the stored parameter value as text against the dictionary values, the same
            // form used in ConvertKeyToIndex.
            var kvPairs = mBusDictionary.Where(el => el.Value == ((DataParameter)param).Value);
            if (kvPairs.Any())
            {
                //Value is already in the dictionary
                var kvPair = kvPairs.First();
                var indexParam = kvPair.Key;
                // Only clears ToUpdate after SendUpdate, so the send must stay first or the flag
                // would be set again.
                if(indices.ContainsKey(indexParam) && index == indices[indexParam])
                {
                    //We are updating the same value, no need to update, so we avoid showing the "Update" column 
                    param.ToUpdate = false;
                }
             
            }
        }

        /// <summary>
        ///     The UpdateParam.
        /// </summary>
        protected override void UpdateParam()
        {
            if (param == null)
            {
                return;
            }

            UpdateTry(UpdateParamTry);
        }

        /// <summary>
        /// Items are added in the dictionary's key order, so position i in the combo matches
        /// keys[i] and indices[key].
        /// </summary>
        internal void InitControl(IComboControl ctrl)
        {
            mBusDefaultFrameVersionConverter = MBusDefaultFrameVersionConverter.Converter();
            var dictionary = mBusDefaultFrameVersionConverter.MBusVersionList();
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
