/*
 * Edits a single peak flow threshold parameter. The stored integer is shown in the display volume
 * unit through IntelisFlowHelper.GetFlow. It is converted back with GetFlowInLiter both for range
 * checking and for writing. ValidatePeakFlow sets PeakThreshold.Error, and CanWrite reads that
 * error, so a value can be written only after its rule has run and passed.
 */
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using System.Globalization;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Intelis
{
   public class PeakThresholdControlViewModel : SpecificControlViewModel
   {
      private const int Min = 0;
      /// <summary>
      /// Upper bound of the converted integer, 65535, which is the largest ushort.
      /// </summary>
      private const int Max = ushort.MaxValue;

      #region Properties

      public ViewElement<double?> PeakThreshold { get; set; }

      #endregion

      #region Constructors

      public PeakThresholdControlViewModel() :
         base(Utils.Frames.ParamReference.RCM1PeakFlowThreshold)
      {
         PeakThreshold = new ViewElement<double?>
         {
            Value = 0,
            ValidationRule = data => ValidatePeakFlow()
         };
         PeakThreshold.PropertyChanged += NotifyValueChanged;
      }

      #endregion

      protected override void InitializeValue(string value)
      {
         // Text that is not an int, including null or empty text, starts the editor at 0.
         if(!int.TryParse(value, out int peakThreshold))
         {
            peakThreshold = 0;
         }

         PeakThreshold.Value = IntelisFlowHelper.GetFlow(Display.VolumeUnit, peakThreshold); 
      }

      #region Private methods

      private bool ValidatePeakFlow()
      {
         // The range is checked on the converted integer, not on the displayed double. A null
         // value converts as 0 but still fails through the null test below.
         int PeakThresholdInLiter = IntelisFlowHelper.GetFlowInLiter(Display.VolumeUnit, PeakThreshold.Value.GetValueOrDefault());

         var isValid = PeakThreshold.Value != null && PeakThresholdInLiter >= Min && PeakThresholdInLiter <= Max;
         PeakThreshold.Error = isValid ? null : Resources.ResxStrings.ValueOutsideBoundaryError;
         return isValid;
      }

      /// <summary>
      /// Get the value of the property, it does not read from the device.
      /// </summary>
      /// <returns></returns>
      protected override string GetValue()
      {
         // A null display value is sent as the conversion of 0.
         double PeakThreshold =  this.PeakThreshold.Value.GetValueOrDefault();
         int PeakThresholdInLiter = IntelisFlowHelper.GetFlowInLiter(Display.VolumeUnit, PeakThreshold);

         return PeakThresholdInLiter.ToString(CultureInfo.CurrentCulture);
      }

      #endregion

      #region Public methods

      public override bool CanWrite()
      {
         // An error left by ValidatePeakFlow blocks writing even when the base class allows it.
         return base.CanWrite()
                && string.IsNullOrEmpty(PeakThreshold.Error);
      }
      public override string OldValueString
      {
         get
         {
            var volumeUnit = Display.VolumeUnit;
            var flowUnit = Display.FlowUnit;
            return $"{IntelisFlowHelper.GetFlowString(volumeUnit, OldValue)} {flowUnit}"; 
         }
      }

      #endregion
   }
}
