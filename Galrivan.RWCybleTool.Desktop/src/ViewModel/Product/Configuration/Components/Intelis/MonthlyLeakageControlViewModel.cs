/*
 * Edits a monthly leakage count kept in the first eight entries of a 16-bit parameter block,
 * accepting 0–31 days. The block is read and written as a decimal string. Reading pulls those
 * eight bits out as an integer. Writing patches them into the latest block, so the other eight
 * bits keep what they currently hold. Edits go through NotifyValueChanged, and CanWrite also needs
 * the validation error to be empty.
 */
using Galrivan.Mcn.Utils.Extension;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Utils.Frames;
using System;
using System.Globalization;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Intelis
{
    public class MonthlyLeakageControlViewModel : SpecificControlViewModel
    {
        private const int Min = 0;
        private const int Max = 31;

        #region Properties

        public ViewElement<int?> MonthlyLeakage { get; set; }

        #endregion Properties

        #region Constructor

        public MonthlyLeakageControlViewModel()
            : base(ParamReference.LeakageMonth)
        {
            Label = Utils.Resources.ResxStrings.CurrentMonthLeakage;

            MonthlyLeakage = new ViewElement<int?> { Value = 0, ValidationRule = _ => ValidateLeakage() };

            MonthlyLeakage.PropertyChanged += NotifyValueChanged;
        }

        #endregion Constructor

        #region Fonctions

        protected override void InitializeValue(string value)
        {
            MonthlyLeakage.Value = BlocToValue(value);
        }

        private bool ValidateLeakage()
        {
            bool valid = MonthlyLeakage.Value >= Min && MonthlyLeakage.Value <= Max;

            MonthlyLeakage.Error = valid ? null : ResxStrings.ValueOutsideBoundaryError;

            return valid;
        }

        #endregion Fonctions

        #region Methodes

        /// <summary>
        /// Parses the decimal text, expands it to a 16-entry bit array and rebuilds an integer from
        /// entries 0–7 only; int.Parse throws on text that is not an integer.
        /// </summary>
        private int BlocToValue(string bloc)
        {
            byte[] blocFlow = int.Parse(bloc).ConvertIntToBits(16);

            byte[] value = new byte[8];

            Array.Copy(blocFlow, 0, value, 0, 8);

            return value.ConvertBitsToInt();
        }

        #endregion Methodes

        #region Getters

        /// <summary>
        /// Compares only the extracted eight bits, so a change in the other half of OldValue never
        /// counts as a modification.
        /// </summary>
        protected override bool IsModify() => MonthlyLeakage.Value != BlocToValue(OldValue);

        protected override string GetValue()
        {
            // Starts from the pending update if there is one, and from the device value otherwise,
            // so an earlier edit to the other eight bits is kept.
            byte[] data = int.Parse((dataParameter.ToUpdate)
                ? dataParameter.Update
                : dataParameter.Value).ConvertIntToBits(16);

            Array.Copy(MonthlyLeakage.Value.GetValueOrDefault().ConvertIntToBits(8), 0, data, 0, 8);

            return data.ConvertBitsToInt().ToString(CultureInfo.CurrentCulture);
        }

        public override bool CanWrite() => base.CanWrite() && string.IsNullOrEmpty(MonthlyLeakage.Error);

        public override string OldValueString
        {
            get
            {
                int month = BlocToValue(OldValue);

                return $"{month} {Galrivan.RWCybleTool.Manager.Utils.Resources.ResxStrings.DaysUnit}";
            }
        }

        #endregion Getters
    }
}
