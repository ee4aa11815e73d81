/*
 * Edits a yearly leakage count kept in entries 8–15 of a 16-bit parameter block, accepting 0–12
 * months. Reading pulls those eight bits out of the decimal block string. Writing patches them
 * into the latest block, so entries 0–7 keep what they currently hold. Edits go through
 * NotifyValueChanged, CanWrite also needs the validation error to be empty, and the old value is
 * shown with a months unit.
 */
using Galrivan.Mcn.Utils.Extension;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Utils.Frames;
using System;
using System.Globalization;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Intelis
{
    public class YearlyLeakageControlViewModel : SpecificControlViewModel
    {
        private const int Min = 0;
        private const int Max = 12;

        #region Properties

        public ViewElement<int?> YearlyLeakage { get; set; }

        #endregion Properties

        #region Constructor

        public YearlyLeakageControlViewModel()
            : base(ParamReference.LeakageYear)
        {
            Label = Utils.Resources.ResxStrings.CurrentYearLeakage;

            YearlyLeakage = new ViewElement<int?> { Value = 0, ValidationRule = _ => ValidateLeakage() };

            YearlyLeakage.PropertyChanged += NotifyValueChanged;
        }

        #endregion Constructor

        #region Fonctions

        protected override void InitializeValue(string value)
        {
            YearlyLeakage.Value = BlocToValue(value);
        }

        private bool ValidateLeakage()
        {
            bool valid = YearlyLeakage.Value >= Min && YearlyLeakage.Value <= Max;

            YearlyLeakage.Error = valid ? null : ResxStrings.ValueOutsideBoundaryError;

            return valid;
        }

        #endregion Fonctions

        #region Methodes

        /// <summary>
        /// Builds the 16-entry bit array from the parsed integer and keeps only entries 8–15;
        /// int.Parse throws on text that is not an integer.
        /// </summary>
        private int BlocToValue(string bloc)
        {
            byte[] blocFlow = int.Parse(bloc).ConvertIntToBits(16);

            byte[] value = new byte[8];

            Array.Copy(blocFlow, 8, value, 0, 8);

            return value.ConvertBitsToInt();
        }

        #endregion Methodes

        #region Getters

        /// <summary>
        /// Only the extracted eight bits are compared with the edited value, so changes to entries
        /// 0–7 are ignored.
        /// </summary>
        protected override bool IsModify() => YearlyLeakage.Value != BlocToValue(OldValue);

        protected override string GetValue()
        {
            // Uses the pending update if there is one, so a change already made to entries 0–7 is
            // not lost when these eight bits are written.
            byte[] data = int.Parse((dataParameter.ToUpdate)
                ? dataParameter.Update
                : dataParameter.Value).ConvertIntToBits(16);

            Array.Copy(YearlyLeakage.Value.GetValueOrDefault().ConvertIntToBits(8), 0, data, 8, 8);

            return data.ConvertBitsToInt().ToString(CultureInfo.CurrentCulture);
        }

        public override bool CanWrite() => base.CanWrite() && string.IsNullOrEmpty(YearlyLeakage.Error);

        public override string OldValueString
        {
            get
            {
                int year = BlocToValue(OldValue);

                return $"{year} {Galrivan.RWCybleTool.Manager.Utils.Resources.ResxStrings.MonthsUnit}";
            }
        }

        #endregion Getters
    }
}
