/*
 * Edits one time-of-use period inside a base64 parameter that packs countOfUse periods of 6 bytes
 * each. indexOfUse picks the period and also picks which of two parameter references the base
 * class receives. InitializeValue unpacks the chosen period into eight numeric fields and an
 * activation flag. GetValue repacks them over the stored bytes, so the other periods and any bits
 * outside the fields stay as stored. IsModify compares the repacked period with OldValue, and
 * OldValueString renders OldValue as text. Every bit field is handled by expanding bytes into
 * arrays of single bits and copying slices at fixed offsets.
 */
using Galrivan.Mcn.Utils.Extension;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Utils.Frames;
using System;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Intelis
{
   public class TimeOfUseControlViewModel : SpecificControlViewModel
   {
      #region Fields

      /// <summary>
      /// Months are 0-based, from 0 for January to 11 for December, as in the bit table below,
      /// while days start at 1.
      /// </summary>
      private const int MinMonth = 0;
      private const int MaxMonth = 11;
      private const int MinDay = 1;
      private const int MaxDay = 31;
      private const int MinMinute = 0;
      private const int MaxMinute = 59;
      private const int MinHour = 0;
      private const int MaxHour = 23;

      /// <summary>
      /// Selects the 6-byte period at byte offset indexOfUse * 6 and bit offset indexOfUse * 48.
      /// GetValue and IsModify need it to be below countOfUse.
      /// </summary>
      private readonly int indexOfUse;
      private readonly int countOfUse;
      /// <summary>
      /// Baseline set by InitializeValue and used by IsModify, so toggling ActivationPeriod alone
      /// counts as a change.
      /// </summary>
      private bool oldActivationPeriod;

      #endregion

      #region Properties

      /// <summary>
      /// When false, every field passes validation and GetValue writes zeros into all eight fields
      /// of the period.
      /// </summary>
      public ViewElement<bool> ActivationPeriod { get; set; }
      public ViewElement<int?> StartMonth { get; set; }
      public ViewElement<int?> StartDay { get; set; }
      public ViewElement<int?> StartMinute { get; set; }
      public ViewElement<int?> StartHour { get; set; }
      public ViewElement<int?> StopMonth { get; set; }
      public ViewElement<int?> StopDay { get; set; }
      public ViewElement<int?> StopMinute { get; set; }
      public ViewElement<int?> StopHour { get; set; }

      #endregion

      #region Constructors

      /// <summary>
      /// countOfUse sets how many 6-byte periods GetValue and OldValueString read from the stored
      /// parameter, so data that is not empty must hold at least 6 * countOfUse bytes.
      /// </summary>
      public TimeOfUseControlViewModel(int countOfUse, int indexOfUse)
         : base(indexOfUse == 0 ? ParamReference.RCM1TmeOfUse : ParamReference.RCM2TimeOfUse)
      {
         this.countOfUse = countOfUse;
         this.indexOfUse = indexOfUse;
         ActivationPeriod = new ViewElement<bool>
         {
            Value = false
         };
         StartMonth = new ViewElement<int?>
         {
            Value = 0,
            ValidationRule = data => ValidateElem(StartMonth, MinMonth, MaxMonth)
         };
         StartDay = new ViewElement<int?>
         {
            Value = 0,
            ValidationRule = data => ValidateElem(StartDay, MinDay, MaxDay)
         };
         StartMinute = new ViewElement<int?>
         {
            Value = 0,
            ValidationRule = data => ValidateElem(StartMinute, MinMinute, MaxMinute)
         };
         StartHour = new ViewElement<int?>
         {
            Value = 0,
            ValidationRule = data => ValidateElem(StartHour, MinHour, MaxHour)
         };
         StopMonth = new ViewElement<int?>
         {
            Value = 0,
            ValidationRule = data => ValidateElem(StopMonth, MinMonth, MaxMonth)
         };
         StopDay = new ViewElement<int?>
         {
            Value = 0,
            ValidationRule = data => ValidateElem(StopDay, MinDay, MaxDay)
         };

         StopMinute = new ViewElement<int?>
         {
            Value = 0,
            ValidationRule = data => ValidateElem(StopMinute, MinMinute, MaxMinute)
         };
         StopHour = new ViewElement<int?>
         {
            Value = 0,
            ValidationRule = data => ValidateElem(StopHour, MinHour, MaxHour)
         };
         Subscribe();
      }
      #endregion

      #region Private methods

      private void Subscribe()
      {
         ActivationPeriod.PropertyChanged += NotifyValueChanged;
         // Both handlers run on a toggle: the value change is reported, and the month and day
         // elements are refreshed.
         ActivationPeriod.PropertyChanged += NotifyActivationChanged;
         StartMonth.PropertyChanged += NotifyValueChanged;
         StartDay.PropertyChanged += NotifyValueChanged;
         StartMinute.PropertyChanged += NotifyValueChanged;
         StartHour.PropertyChanged += NotifyValueChanged;
         StopMonth.PropertyChanged += NotifyValueChanged;
         StopDay.PropertyChanged += NotifyValueChanged;
         StopMinute.PropertyChanged += NotifyValueChanged;
         StopHour.PropertyChanged += NotifyValueChanged;
      }

      /// <summary>
      /// ValidateElem reads ActivationPeriod, so a toggle changes which values are valid. Only the
      /// month and day elements are refreshed here, not the minute or hour elements.
      /// </summary>
      private void NotifyActivationChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         StartMonth.RefreshValue();
         StopMonth.RefreshValue();
         StartDay.RefreshValue();
         StopDay.RefreshValue();
      }

      protected override void InitializeValue(string value)
      {
         // Bit Field	Bitmask		Field
         // ------------------------------------------------------------------------------------
         // 0-3			0x0F	   Start Month Bits (January = 0, December =11)
         // 4-8			0x1F		Start Day Bits (0- day following end of period, 1-31 day of month)
         // 9-14		0x3F		Start Minute Bits (0-59 minute of the hour)
         // 16-20		0x1F		Start Hour Bits (0-23 hour of the day)
         // 21-24		0x0F		End Month Bits (0-11 where 0 is Jan and 11 is Dec)
         // 25-29		0x1F		End Day Bits (0- day preceding start of period, 1-31 day of month)
         // 32-37		0x3F		End Minute Bits (0-59 minute of the hour)
         // 38-42		0x1F		End Hour Bits (0-23 hour of the day)
         byte[] bytes;
         // An empty value becomes 12 zero bytes, which covers indexOfUse 0 or 1 and loads as an
         // inactive period.
         if (!string.IsNullOrEmpty(value))
         {
            bytes = Convert.FromBase64String(value);
         }
         else
         {
            bytes = new byte[12];
         }
         var tempBytes = new byte[6];
         // Period indexOfUse starts at byte indexOfUse * 6; for indexOfUse 1 that is bytes 6 to
         // 11.
         Array.Copy(bytes, indexOfUse * 6, tempBytes, 0, 6);
         var bitsAll = new byte[48];
         for (int i = 0; i < 6; i++)
         {
            // Each byte becomes 8 bit entries, so byte i fills bitsAll[i*8] to bitsAll[i*8+7]. The
            // fields below then read from bit offsets that cross byte boundaries.
            Array.Copy(((int)tempBytes[i]).ConvertIntToBits(8), 0, bitsAll, i * 8, 8);
         }
         var startMonthBits = new byte[4];
         var startDayBits = new byte[5];
         var startMinuteBits = new byte[6];
         var startHourBits = new byte[5];
         var endMonthBits = new byte[4];
         var endDayBits = new byte[5];
         var endMinuteBits = new byte[6];
         var endHourBits = new byte[5];
         // Offsets follow the table above. Bits 15, 30-31 and 43-47 belong to no field and are
         // ignored here.
         Array.Copy(bitsAll, 0, startMonthBits, 0, 4);
         Array.Copy(bitsAll, 4, startDayBits, 0, 5);
         Array.Copy(bitsAll, 9, startMinuteBits, 0, 6);
         Array.Copy(bitsAll, 16, startHourBits, 0, 5);

         Array.Copy(bitsAll, 21, endMonthBits, 0, 4);
         Array.Copy(bitsAll, 25, endDayBits, 0, 5);
         Array.Copy(bitsAll, 32, endMinuteBits, 0, 6);
         Array.Copy(bitsAll, 38, endHourBits, 0, 5);
         StartMonth.Value = startMonthBits.ConvertBitsToInt();
         StartDay.Value = startDayBits.ConvertBitsToInt();
         StartMinute.Value = startMinuteBits.ConvertBitsToInt();
         StartHour.Value = startHourBits.ConvertBitsToInt();
         StopMonth.Value = endMonthBits.ConvertBitsToInt();
         StopDay.Value = endDayBits.ConvertBitsToInt();
         StopMinute.Value = endMinuteBits.ConvertBitsToInt();
         StopHour.Value = endHourBits.ConvertBitsToInt();
         // The period counts as active when any of the month, day or minute fields tested here is
         // nonzero. The result becomes the baseline that IsModify compares against.
         oldActivationPeriod = !(StartMonth.Value == 0 && StartDay.Value == 0 && StartMinute.Value == 0 && StartDay.Value == 0 &&
                               StopMonth.Value == 0 && StopDay.Value == 0 && StopMinute.Value == 0 && StopDay.Value == 0);

         ActivationPeriod.Value = oldActivationPeriod;
      }

      protected override bool IsModify()
      {
         // GetValue returns all countOfUse periods, so only the slice for indexOfUse is compared
         // and changes in other periods are not seen here.
         var bytes = Convert.FromBase64String(GetValue());
         var tempBytes = new byte[6];
         Array.Copy(bytes, indexOfUse * 6, tempBytes, 0, 6);

         // An empty OldValue compares as 12 zero bytes, which matches an inactive period.
         var oldbytes = string.IsNullOrEmpty(OldValue) ? new byte[12] : Convert.FromBase64String(OldValue);
         var tempOldBytes = new byte[6];
         Array.Copy(oldbytes, indexOfUse * 6, tempOldBytes, 0, 6);

         // Equal 6-byte arrays give equal base64 text, so the ordinal string test acts as a
         // byte-for-byte comparison.
         return oldActivationPeriod != ActivationPeriod.Value || (string.CompareOrdinal(Convert.ToBase64String(tempOldBytes), Convert.ToBase64String(tempBytes)) != 0);
      }

      private bool ValidateElem(ViewElement<int?> element, int min, int max)
      {
         // A null value fails while the period is active, because lifted comparisons with null are
         // false. For example, StartMonth 12 on an active period fails against MaxMonth 11.
         bool isValid = !ActivationPeriod.Value || element.Value >= min && element.Value <= max;
         element.Error = isValid ? null : Resources.ResxStrings.ValueOutsideBoundaryError;
         return isValid;
      }

      /// <summary>
      /// Get the value of the property, it does not read field.
      /// </summary>
      /// <returns></returns>
      protected override string GetValue()
      {
         // Bit Field	Bitmask		Field
         // ------------------------------------------------------------------------------------
         // 0-3			0x0F	   Start Month Bits (January = 0, December =11)
         // 4-8			0x1F		Start Day Bits (0- day following end of period, 1-31 day of month)
         // 9-14		0x3F		Start Minute Bits (0-59 minute of the hour)
         // 16-20		0x1F		Start Hour Bits (0-23 hour of the day)
         // 21-24		0x0F		End Month Bits (0-11 where 0 is Jan and 11 is Dec)
         // 25-29		0x1F		End Day Bits (0- day preceding start of period, 1-31 day of month)
         // 32-37		0x3F		End Minute Bits (0-59 minute of the hour)
         // 38-42		0x1F		End Hour Bits (0-23 hour of the day)
         var storedValue = dataParameter.ToUpdate ? dataParameter.Update : dataParameter.Value;
         // Starts from the queued update when there is one, otherwise from the stored value, so
         // the other periods and the unused bits carry over unchanged. An empty source gives 6 *
         // countOfUse zero bytes.
         var value = string.IsNullOrEmpty(storedValue) ? new byte[6 * countOfUse] : Convert.FromBase64String(storedValue);
         var bitsAll = new byte[48 * countOfUse];

         // fill all bytes
         int length = 6 * countOfUse;
         for (int i = 0; i < length; i++)
         {
            // Reads exactly 6 * countOfUse bytes. A decoded value shorter than that throws an
            // index exception, and any extra bytes are left out of the result.
            Array.Copy(((int)value[i]).ConvertIntToBits(8), 0, bitsAll, i * 8, 8);
         }
         // the beginning of bit to modify
         int index = indexOfUse * 48;

         // An inactive period is written as zeros in all eight fields, and a null field on an
         // active period is written as 0.
         int startMonth = ActivationPeriod.Value ? StartMonth.Value.GetValueOrDefault() : 0;
         int startDay = ActivationPeriod.Value ? StartDay.Value.GetValueOrDefault() : 0;
         int startMinute = ActivationPeriod.Value ? StartMinute.Value.GetValueOrDefault() : 0;
         int startHour = ActivationPeriod.Value ? StartHour.Value.GetValueOrDefault() : 0;
         int endMonth = ActivationPeriod.Value ? StopMonth.Value.GetValueOrDefault() : 0;
         int endDay = ActivationPeriod.Value ? StopDay.Value.GetValueOrDefault() : 0;
         int endMinute = ActivationPeriod.Value ? StopMinute.Value.GetValueOrDefault() : 0;
         int endHour = ActivationPeriod.Value ? StopHour.Value.GetValueOrDefault() : 0;
         // The bit widths are 4, 5, 6 and 5, so a month field can hold 0-15, day and hour 0-31,
         // and minute 0-63 before validation narrows them.
         var startMonthBits = startMonth.ConvertIntToBits(4);
         var startDayBits = startDay.ConvertIntToBits(5);
         var startMinuteBits = startMinute.ConvertIntToBits(6);
         var startHourBits = startHour.ConvertIntToBits(5);
         var endMonthBits = endMonth.ConvertIntToBits(4);
         var endDayBits = endDay.ConvertIntToBits(5);
         var endMinuteBits = endMinute.ConvertIntToBits(6);
         var endHourBits = endHour.ConvertIntToBits(5);

         // Writes only bits index to index + 42. The gaps at index + 15, index + 30-31 and index +
         // 43-47 keep the bits from the source value.
         Array.Copy(startMonthBits, 0, bitsAll, index, 4);
         Array.Copy(startDayBits, 0, bitsAll, index + 4, 5);
         Array.Copy(startMinuteBits, 0, bitsAll, index + 9, 6);
         Array.Copy(startHourBits, 0, bitsAll, index + 16, 5);
         Array.Copy(endMonthBits, 0, bitsAll, index + 21, 4);
         Array.Copy(endDayBits, 0, bitsAll, index + 25, 5);
         Array.Copy(endMinuteBits, 0, bitsAll, index + 32, 6);
         Array.Copy(endHourBits, 0, bitsAll, index + 38, 5);

         var newValue = new byte[length];
         // Regroups each run of 8 bit entries back into one byte, reversing the expansion above.
         for (int i = 0; i < length; i++)
         {
            var newbyte = new byte[8];
            Array.Copy(bitsAll, i * 8, newbyte, 0, 8);
            newValue[i] = (byte)newbyte.ConvertBitsToInt();
         }

        return Convert.ToBase64String(newValue);
      }

      #endregion

      #region Public methods
      
      public override bool CanWrite()
      {
         // All eight field errors set by ValidateElem must be clear; ActivationPeriod has no
         // validation rule of its own.
         return base.CanWrite()
             && string.IsNullOrEmpty(StartMonth.Error)
             && string.IsNullOrEmpty(StartDay.Error)
             && string.IsNullOrEmpty(StartMinute.Error)
             && string.IsNullOrEmpty(StartHour.Error)
             && string.IsNullOrEmpty(StopMonth.Error)
             && string.IsNullOrEmpty(StopDay.Error)
             && string.IsNullOrEmpty(StopMinute.Error)
             && string.IsNullOrEmpty(StopHour.Error);
      }

      #endregion
      public override string OldValueString
      {
         get
         {
            // Decodes OldValue the same way GetValue decodes its source, with the same requirement
            // of at least 6 * countOfUse bytes.
            var value = string.IsNullOrEmpty(OldValue) ? new byte[6 * countOfUse] : Convert.FromBase64String(OldValue);
            var bitsAll = new byte[48 * countOfUse];

            // fill all bytes
            int length = 6 * countOfUse;
            for (int i = 0; i < length; i++)
            {
               Array.Copy(((int)value[i]).ConvertIntToBits(8), 0, bitsAll, i * 8, 8);
            }
            // the beginning of bit to modify
            int index = indexOfUse * 48;
            var startMonthBits = new byte[4];
            var startDayBits = new byte[5];
            var startMinuteBits = new byte[6];
            var startHourBits = new byte[5];
            var endMonthBits = new byte[4];
            var endDayBits = new byte[5];
            var endMinuteBits = new byte[6];
            var endHourBits = new byte[5];
            // Uses the same offsets as GetValue, shifted by index so that the period for
            // indexOfUse is read.
            Array.Copy(bitsAll, index, startMonthBits, 0, 4);
            Array.Copy(bitsAll, index + 4, startDayBits, 0, 5);
            Array.Copy(bitsAll, index + 9, startMinuteBits, 0, 6);
            Array.Copy(bitsAll, index + 16, startHourBits, 0, 5);
            Array.Copy(bitsAll, index + 21, endMonthBits, 0, 4);
            Array.Copy(bitsAll, index + 25, endDayBits, 0, 5);
            Array.Copy(bitsAll, index + 32, endMinuteBits, 0, 6);
            Array.Copy(bitsAll, index + 38, endHourBits, 0, 5);

            var startMonth = startMonthBits.ConvertBitsToInt();
            var startDay = startDayBits.ConvertBitsToInt();
            var startMinute = startMinuteBits.ConvertBitsToInt();
            var startHour = startHourBits.ConvertBitsToInt();
            var endMonth = endMonthBits.ConvertBitsToInt();
            var endDay = endDayBits.ConvertBitsToInt();
            var endMinute = endMinuteBits.ConvertBitsToInt();
            var endHour = endHourBits.ConvertBitsToInt();

            // The raw numbers are passed in this order: start month, day, hour, minute, then end
            // month, day, hour, minute. Months stay 0-based as stored, so January is shown as 0.
            return startMonth != 0 || startDay != 0 || startMinute != 0 || startDay != 0 || endMonth != 0 || endDay != 0 || endMinute != 0 || endDay != 0
                ? string.Format(Resources.ResxStrings.TimeOfUseDetails, startMonth, startDay, startHour, startMinute, endMonth, endDay, endHour, endMinute)
                : Resources.ResxStrings.Disabled;
         }
      }
   }
}
