/*
 * Combo box of baud rates whose items come from the baudrate converter for the current product and
 * norm, which all instances share. Each instance maps between the parameter's baud-rate key and
 * the item's position. ParamToValue turns a key into a position string, and UpdateParamTry turns
 * the selected position back into a key before sending it. The static Update refills every
 * constructed instance when the product or norm changes.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Utils.Converters;
    using Utils.Frames;
    using Utils.Parameters;
    using Utils.Product;

    public class BaudrateControl : ParamComboBase, IComboControl
    {
        /// <summary>
        /// Every constructed control is added here so Update can refill it; entries are never
        /// removed.
        /// </summary>
        private static readonly List<BaudrateControl> instances = new List<BaudrateControl>();
        private static ProductType currentProduct = ProductType.Unknown;
        private static FrameManager.Norm currentNorm = FrameManager.Norm.Unknown;

        /// <summary>
        /// indices maps key to item position, and keys maps position back to key; Init rebuilds
        /// both. Example: a list {3: "A", 5: "B"} gives indices {3→0, 5→1} and keys {0→3, 1→5}, so
        /// parameter value "5" selects item 1.
        /// </summary>
        private Dictionary<int, int> indices;
        private Dictionary<int, int> keys;

        public BaudrateControl(bool dlg = false) 
            : base(dlg)
        {
            instances.Add(this);
            IBaudrateConverter converter = BaudrateConverter.Converter();
            // Uses the last product and norm passed to Update, so a new control matches the
            // existing ones.
            Init(this, converter.BaudrateList(currentProduct, currentNorm));
        }

        protected override string ClassName()
        {
            return "BaudrateControl";
        }

        public static void Update(ProductType product, FrameManager.Norm norm)
        {
            // The same pair as before needs no rebuild.
            if (currentProduct == product && currentNorm == norm)
            {
                return;
            }

            currentProduct = product;
            currentNorm = norm;
            Dictionary<int, string> list_ = BaudrateConverter.Converter().BaudrateList(currentProduct, currentNorm);
            foreach (BaudrateControl instance in instances)
            {
                Init(instance, list_);
            }
        }

        private string ConvertKeyToIndex(string key)
        {
            int temp = Utils.Utils.IntConverter(key);
            // An empty or unknown key yields an empty string, meaning no item.
            return string.IsNullOrEmpty(key) || ! indices.ContainsKey(temp) ? string.Empty : indices[temp].ToString(CultureInfo.CurrentCulture);
        }

        protected override string ParamToValue()
        {
            string value = base.ParamToValue();
            return ConvertKeyToIndex(value);
        }

        protected override void ParameterChanged(string property)
        {
            UpdateInternalTry(ParameterChangedTry, property, "ParameterChanged");
        }

        private void ParameterChangedTry(string property)
        {
            Value = ParamToValue();
        }

        private void UpdateParamTry()
        {
            int index = Utils.Utils.IntConverter(Value);
            // Inverse of ConvertKeyToIndex; an unknown position sends an empty string.
            string value = string.IsNullOrEmpty(Value) || ! keys.ContainsKey(index) ? string.Empty : keys[index].ToString(CultureInfo.CurrentCulture);
            param.SendUpdate(value);
        }

        protected override void UpdateParam()
        {
            if (param == null)
            {
                return;
            }

            UpdateTry(UpdateParamTry, "UpdateParam");
        }

        /// <summary>
        /// Rebuilds the items and both maps in the dictionary's enumeration order. An empty list
        /// leaves no items, and every lookup then gives an empty string.
        /// </summary>
        private static void Init(BaudrateControl ctrl, Dictionary<int, string> baudrateList)
        {
            ctrl.indices = new Dictionary<int, int>();
            ctrl.keys = new Dictionary<int, int>();

            ctrl.Items.Clear();
            int index = 0;

            foreach (int key in baudrateList.Keys)
            {
                ctrl.Items.Add(baudrateList[key]);
                ctrl.indices[key] = index;
                ctrl.keys[index] = key;
                index++;
            }
        }
    }
}
