/*
 * Edits a billing schedule of up to four day/month pairs, stored as an eight-byte Base64 value in
 * which bytes 0–3 hold the days and bytes 4–7 hold the months. InitializeValue decodes the bytes
 * and infers the billing type from which pairs are non-zero. IsModify enables only the fields that
 * type uses and then defers to the base comparison. GetValue re-encodes the fields and zeroes the
 * ones the chosen type ignores. Every field forwards its changes to NotifyValueChanged, and
 * CanWrite needs every field's error to be empty.
 */
using Galrivan.Mcn.Utils.Extension;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Intelis
{
    public class CustomerBillingControlViewModel : SpecificControlViewModel
    {
        #region Properties

        /// <summary>
        /// Its Value decides which day and month fields IsModify enables, ValidateElem checks and
        /// GetValue writes.
        /// </summary>
        public ViewElement<BillingTypeStruct> BillingType { get; set; }

        /// <summary>
        /// When enabled, day fields must hold 1–31 and month fields 1–12; all of them start at 0.
        /// </summary>
        public ViewElement<int?> Day1Elem { get; set; }

        public ViewElement<int?> Day2Elem { get; set; }

        public ViewElement<int?> Day3Elem { get; set; }

        public ViewElement<int?> Day4Elem { get; set; }

        public ViewElement<int?> Month1Elem { get; set; }

        public ViewElement<int?> Month2Elem { get; set; }

        public ViewElement<int?> Month3Elem { get; set; }

        public ViewElement<int?> Month4Elem { get; set; }

        #endregion Properties

        #region Constructor

        public CustomerBillingControlViewModel()
            : base(ParamReference.BillingPeriod)
        {
            // The constructor and InitializeValue pick items from this list by enum value with
            // First, so each enum they look for must be present or First throws.
            IList<BillingTypeStruct> billingTypes = new List<BillingTypeStruct> {
                new BillingTypeStruct{ BillingEnum = EnumBillingType.Disable },
                new BillingTypeStruct{ BillingEnum = EnumBillingType.Monthly },
                new BillingTypeStruct{ BillingEnum = EnumBillingType.BiMonthly },
                new BillingTypeStruct{ BillingEnum = EnumBillingType.Quaterly }
            };

            BillingType = new ViewElement<BillingTypeStruct> { ValueList = billingTypes, Value = billingTypes.First(o => o.BillingEnum == EnumBillingType.Disable) };
            // Each rule closes over its own field and treats a disabled field as valid. A starting
            // value of 0 is outside both ranges, so an enabled field stays in error until a value
            // is entered.
            Day1Elem = new ViewElement<int?> { Value = 0, ValidationRule = _ => { return ValidateElem(Day1Elem, 1, 31); } };
            Day2Elem = new ViewElement<int?> { Value = 0, ValidationRule = _ => { return ValidateElem(Day2Elem, 1, 31); } };
            Day3Elem = new ViewElement<int?> { Value = 0, ValidationRule = _ => { return ValidateElem(Day3Elem, 1, 31); } };
            Day4Elem = new ViewElement<int?> { Value = 0, ValidationRule = _ => { return ValidateElem(Day4Elem, 1, 31); } };
            Month1Elem = new ViewElement<int?> { Value = 0, ValidationRule = _ => { return ValidateElem(Month1Elem, 1, 12); } };
            Month2Elem = new ViewElement<int?> { Value = 0, ValidationRule = _ => { return ValidateElem(Month2Elem, 1, 12); } };
            Month3Elem = new ViewElement<int?> { Value = 0, ValidationRule = _ => { return ValidateElem(Month3Elem, 1, 12); } };
            Month4Elem = new ViewElement<int?> { Value = 0, ValidationRule = _ => { return ValidateElem(Month4Elem, 1, 12); } };

            Subscribe();
        }

        #endregion Constructor

        #region Fonctions

        /// <summary>
        /// Forwards changes of the billing type and of all eight fields to NotifyValueChanged.
        /// </summary>
        private void Subscribe()
        {
            BillingType.PropertyChanged += NotifyValueChanged;
            Day1Elem.PropertyChanged += NotifyValueChanged;
            Day2Elem.PropertyChanged += NotifyValueChanged;
            Day3Elem.PropertyChanged += NotifyValueChanged;
            Day4Elem.PropertyChanged += NotifyValueChanged;
            Month1Elem.PropertyChanged += NotifyValueChanged;
            Month2Elem.PropertyChanged += NotifyValueChanged;
            Month3Elem.PropertyChanged += NotifyValueChanged;
            Month4Elem.PropertyChanged += NotifyValueChanged;
        }

        protected override void InitializeValue(string value)
        {
            // The decoded array needs at least eight bytes, because data[i + 4] is read for i up
            // to 3.
            byte[] data = Convert.FromBase64String(value);

            // The flags start true and are ANDed once per pair, so a type survives only if all
            // four pairs match its pattern; anything that matches none of them is quarterly.
            bool isNone = true;
            bool isMonthly = true;
            bool isBiMonthly = true;

            int[] days = new int[4];
            int[] months = new int[4];

            for (int i = 0; i < 4; i++)
            {
                // The masks keep the low five bits of a day (0–31) and the low four bits of a
                // month (0–15) and drop any higher bits.
                days[i] = data[i] & 0b00011111;
                months[i] = data[i + 4] & 0b00001111;
                isNone &= days[i] == 0 && months[i] == 0;
                // Monthly needs only day 1 to be non-zero and every month to be zero. Bi-monthly
                // (next line) needs days 1 and 2 non-zero, days 3–4 zero and every month zero.
                // Example: days {5,20,0,0} with all months 0 fails monthly at i = 1 but passes
                // bi-monthly.
                isMonthly &= ((i > 0 && days[i] == 0) || (i == 0 && days[i] > 0)) && months[i] == 0;
                isBiMonthly &= ((i > 1 && days[i] == 0) || ((i == 0 && days[i] > 0) || (i == 1 && days[i] > 0))) && months[i] == 0;
            }

            // The checks run in the order none, monthly, bi-monthly, then quarterly. Example: days
            // {5,0,0,0} with zero months gives Monthly, and days {0,5,0,0} matches no pattern and
            // gives Quarterly.
            BillingType.Value = isNone ? BillingType.ValueList.First(o => o.BillingEnum == EnumBillingType.Disable): isMonthly ? BillingType.ValueList.First(o => o.BillingEnum == EnumBillingType.Monthly): isBiMonthly ? BillingType.ValueList.First(o => o.BillingEnum == EnumBillingType.BiMonthly): BillingType.ValueList.First(o => o.BillingEnum == EnumBillingType.Quaterly);
            Day1Elem.Value = days[0];
            Day2Elem.Value = days[1];
            Day3Elem.Value = days[2];
            Day4Elem.Value = days[3];
            Month1Elem.Value = months[0];
            Month2Elem.Value = months[1];
            Month3Elem.Value = months[2];
            Month4Elem.Value = months[3];
        }

        protected override bool IsModify()
        {
            // Enablement is recomputed on every IsModify call, before the base check. Day 1 is
            // enabled for any active type. Day 2 is enabled for bi-monthly, or for quarterly once
            // day 1 is set (&& binds before ||). In quarterly, each later day or month is enabled
            // only while the previous one is above 0; a null value counts as not above 0.
            Day1Elem.IsEnabled = BillingType.Value.BillingEnum != EnumBillingType.Disable;
            Day2Elem.IsEnabled = BillingType.Value.BillingEnum == EnumBillingType.Quaterly && Day1Elem.Value > 0 || BillingType.Value.BillingEnum == EnumBillingType.BiMonthly;
            Day3Elem.IsEnabled = BillingType.Value.BillingEnum == EnumBillingType.Quaterly && Day2Elem.Value > 0;
            Day4Elem.IsEnabled = BillingType.Value.BillingEnum == EnumBillingType.Quaterly && Day3Elem.Value > 0;

            Month1Elem.IsEnabled = BillingType.Value.BillingEnum == EnumBillingType.Quaterly;
            Month2Elem.IsEnabled = BillingType.Value.BillingEnum == EnumBillingType.Quaterly && Month1Elem.Value > 0;
            Month3Elem.IsEnabled = BillingType.Value.BillingEnum == EnumBillingType.Quaterly && Month2Elem.Value > 0;
            Month4Elem.IsEnabled = BillingType.Value.BillingEnum == EnumBillingType.Quaterly && Month3Elem.Value > 0;

            return base.IsModify();
        }

        protected override string GetValue()
        {
            // The array is always eight bytes, which gives the 12-character Base64 layout that
            // InitializeValue decodes.
            byte[] data = new byte[8];

            IList<ViewElement<int?>> days = new List<ViewElement<int?>> { Day1Elem, Day2Elem, Day3Elem, Day4Elem };
            IList<ViewElement<int?>> months = new List<ViewElement<int?>> { Month1Elem, Month2Elem, Month3Elem, Month4Elem };

            for (int i = 0; i < 4; i++)
            {
                // A day is written only if the type uses it: none for disabled, index 0 for
                // monthly, indices 0–1 for bi-monthly and all four for quarterly, with null
                // written as 0. Months are written only for quarterly. The byte cast keeps the low
                // eight bits, so validated values pass through unchanged.
                byte day = (byte)((IsDisabled || ((IsMonthly && i > 0) || (IsBiMonthly && i > 1))) ? 0 : days[i].Value.GetValueOrDefault());
                byte month = (byte)((IsDisabled || IsMonthly || IsBiMonthly) ? 0 : months[i].Value.GetValueOrDefault());

                data[i] = day;
                data[i + 4] = month;
            }

            return Convert.ToBase64String(data);
        }

        public override bool CanWrite()
        {
            return base.CanWrite() &&
                string.IsNullOrEmpty(Day1Elem.Error) &&
                string.IsNullOrEmpty(Day2Elem.Error) &&
                string.IsNullOrEmpty(Day3Elem.Error) &&
                string.IsNullOrEmpty(Day4Elem.Error) &&
                string.IsNullOrEmpty(Month1Elem.Error) &&
                string.IsNullOrEmpty(Month2Elem.Error) &&
                string.IsNullOrEmpty(Month3Elem.Error) &&
                string.IsNullOrEmpty(Month4Elem.Error);
        }

        #endregion Fonctions

        #region Methodes

        /// <summary>
        /// A disabled field always passes and has its error cleared. An enabled field with a null
        /// value fails, because lifted comparisons with null are false.
        /// </summary>
        private static bool ValidateElem(ViewElement<int?> element, int min, int max)
        {
            bool valid = !element.IsEnabled || (element.Value >= min && element.Value <= max);

            element.Error = valid ? null : ResxStrings.ValueOutsideBoundaryError;

            return valid;
        }

        #endregion Methodes

        #region Getters

        private bool IsDisabled => BillingType.Value.BillingEnum == EnumBillingType.Disable;

        private bool IsMonthly => BillingType.Value.BillingEnum == EnumBillingType.Monthly;

        private bool IsBiMonthly => BillingType.Value.BillingEnum == EnumBillingType.BiMonthly;

        public override string OldValueString
        {
            get
            {
                // Reads the raw bytes without the masks InitializeValue applies, so the text shows
                // the stored numbers unchanged.
                byte[] data = Convert.FromBase64String(OldValue);

                bool isNone = true;
                bool isMonthly = true;
                bool isBiMonthly = true;

                int[] days = new int[4];
                int[] months = new int[4];

                for (int i = 0; i < 4; i++)
                {
                    days[i] = data[i];
                    months[i] = data[i + 4];
                    isNone &= days[i] == 0 && months[i] == 0;
                    isMonthly &= ((i > 0 && days[i] == 0) || (i == 0 && days[i] > 0)) && months[i] == 0;
                    // This is the same bi-monthly test as in InitializeValue, written with i < 2.
                    // Monthly and bi-monthly exclude each other through day 2, so testing
                    // bi-monthly first does not change the result.
                    isBiMonthly &= ((i > 1 && days[i] == 0) || (i < 2 && days[i] > 0)) && months[i] == 0;
                }

                bool isQuaterly = !isNone && !isMonthly && !isBiMonthly;

                if (isBiMonthly)
                {
                    return EnumDescriptor.Description(EnumBillingType.BiMonthly) +
                        string.Format(ResxStrings.CustomerBillingDay, 1, days[0]) +
                        string.Format(ResxStrings.CustomerBillingDay, 2, days[1]);
                }
                else if (isQuaterly)
                {
                    // Day 1, month 1 and day 2 are always listed, and the text stops at the first
                    // zero among month 2, day 3, month 3, day 4 and month 4. Example: days
                    // {10,15,0,0} with months {3,6,0,0} lists day 1, month 1, day 2 and month 2,
                    // then stops at day 3.
                    string stringDates = EnumDescriptor.Description(EnumBillingType.Quaterly);

                    stringDates += string.Format(ResxStrings.CustomerBillingDay, 1, days[0]);
                    stringDates += string.Format(ResxStrings.CustomerBillingMonth, 1, months[0]);
                    stringDates += string.Format(ResxStrings.CustomerBillingDay, 2, days[1]);

                    if (months[1] == 0)
                    {
                        return stringDates;
                    }

                    stringDates += string.Format(ResxStrings.CustomerBillingMonth, 2, months[1]);

                    if (days[2] == 0)
                    {
                        return stringDates;
                    }

                    stringDates += string.Format(ResxStrings.CustomerBillingDay, 3, days[2]);

                    if (months[2] == 0)
                    {
                        return stringDates;
                    }

                    stringDates += string.Format(ResxStrings.CustomerBillingMonth, 3, months[2]);

                    if (days[3] == 0)
                    {
                        return stringDates;
                    }

                    stringDates += string.Format(ResxStrings.CustomerBillingDay, 4, days[3]);

                    if (months[3] == 0)
                    {
                        return stringDates;
                    }

                    stringDates += string.Format(ResxStrings.CustomerBillingMonth, 4, months[3]);

                    return stringDates;
                }
                else if (isMonthly)
                {
                    return EnumDescriptor.Description(EnumBillingType.Monthly) +
                        string.Format(ResxStrings.CustomerBillingDay, 1, days[0]);
                }

                // Reached only when all eight bytes are zero.
                return EnumDescriptor.Description(EnumBillingType.Disable);
            }
        }

        #endregion Getters
    }

    /// <summary>
    /// Pairs a billing enum with its description text, so a list can show the text while code
    /// compares BillingEnum.
    /// </summary>
    public class BillingTypeStruct
    {
        #region Getters

        public EnumBillingType BillingEnum { get; set; }

        public string BillingName => EnumDescriptor.Description(BillingEnum);

        #endregion Getters
    }

    /// <summary>
    /// The same enum-plus-description wrapper, used for flow periods.
    /// </summary>
    public class FlowPeriodStruct
    {
        #region Getters

        public EnumFlowPeriod PeriodEnum { get; set; }

        public string PeriodName => EnumDescriptor.Description(PeriodEnum);

        #endregion Getters
    }
}
