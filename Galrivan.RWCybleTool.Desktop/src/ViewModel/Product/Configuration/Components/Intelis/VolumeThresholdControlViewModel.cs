/*
 * Edits a flow threshold and a percentage rate packed into one 24-bit parameter block, which is
 * exchanged as a decimal string. Entries 0–15 of the bit array hold the flow in liters and entries
 * 16–22 hold the rate; entry 23 is dropped on read and written as zero. InitializeValue and
 * OldValueString convert the stored liters into the display volume unit, while validation and
 * GetValue convert the edited flow back to liters. Both fields forward their changes to
 * NotifyValueChanged, and CanWrite needs both error strings to be empty.
 */
using Galrivan.Mcn.Utils.Extension;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Helpers;
using System;
using System.Globalization;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Intelis
{
    public class VolumeThresholdControlViewModel : SpecificControlViewModel
    {
        private const int MinFlow = 0;
        private const int MaxFlow = 65535;

        private const int MinRate = 0;
        private const int MaxRate = 100;

        #region Properties

        public ViewElement<double?> Flow { get; set; }

        public ViewElement<int?> Rate { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// The caller supplies the parameter reference, so one class serves any parameter with this
        /// block layout.
        /// </summary>
        public VolumeThresholdControlViewModel(ParamReference id) : base(id)
        {
            Flow = new ViewElement<double?> { Value = 0, ValidationRule = _ => ValidateFlow() };
            Rate = new ViewElement<int?> { Value = 0, ValidationRule = _ => ValidateRate() };

            Subscribe();
        }

        #endregion Constructor

        #region Fonctions

        private void Subscribe()
        {
            Flow.PropertyChanged += NotifyValueChanged;
            Rate.PropertyChanged += NotifyValueChanged;
        }

        protected override void InitializeValue(string value)
        {
            int flowBlock;

            // Text that is not an integer is treated as a zero block, which gives a flow and a
            // rate of 0.
            if(!int.TryParse(value, out flowBlock))
            {
                flowBlock = 0;
            }

            byte[] blocFlow = flowBlock.ConvertIntToBits(24);

            byte[] flow = new byte[16];
            byte[] rate = new byte[7];

            Array.Copy(blocFlow, 0, flow, 0, 16);
            Array.Copy(blocFlow, 16, rate, 0, 7);

            int flowValue = flow.ConvertBitsToInt();

            // The displayed flow depends on Display.VolumeUnit at load time, and Description
            // carries the display flow unit label.
            Flow.Value = IntelisFlowHelper.GetFlow(Display.VolumeUnit, flowValue);
            Flow.Description = Display.FlowUnit;
            Rate.Value = rate.ConvertBitsToInt();
        }

        private bool ValidateRate()
        {
            // A null rate fails, because lifted comparisons with null are false. The 7 bits could
            // hold up to 127, but only 0–100 is accepted.
            bool valid = Rate.Value >= MinRate && Rate.Value <= MaxRate;

            Rate.Error = valid ? null : ResxStrings.ValueOutsideBoundaryError;

            return valid;
        }

        private bool ValidateFlow()
        {
            // The range is checked after conversion to liters, so the 0–65535 limit applies to the
            // stored 16-bit value, not to the displayed number. A null flow is converted as 0 but
            // is still rejected.
            int flowValue = IntelisFlowHelper.GetFlowInLiter(Display.VolumeUnit, Flow.Value.GetValueOrDefault());
            bool valid = Flow.Value != null && flowValue >= MinFlow && flowValue <= MaxFlow;

            Flow.Error = valid ? null : ResxStrings.ValueOutsideBoundaryError;

            return valid;
        }

        protected override string GetValue()
        {
            byte[] data = new byte[24];
            Array.Copy(IntelisFlowHelper.GetFlowInLiter(Display.VolumeUnit, Flow.Value.GetValueOrDefault()).ConvertIntToBits(16), 0, data, 0,16);
            Array.Copy(Rate.Value.GetValueOrDefault().ConvertIntToBits(7), 0, data, 16, 7);

            int flowBlock = data.ConvertBitsToInt();

            return flowBlock.ToString(CultureInfo.CurrentCulture);
        }

        public override bool CanWrite() => base.CanWrite() && string.IsNullOrEmpty(Flow.Error) && string.IsNullOrEmpty(Rate.Error);

        #endregion Fonctions

        #region Getters

        public override string OldValueString
        {
            get
            {
                byte[] blocFlow = int.Parse(OldValue).ConvertIntToBits(24);

                byte[] flow = new byte[16];
                byte[] rate = new byte[7];

                Array.Copy(blocFlow, 0, flow, 0, 16);
                Array.Copy(blocFlow, 16, rate, 0, 7);

                return string.Format(ResxStrings.FlowThresholdDetails,
                    IntelisFlowHelper.GetFlow(Display.VolumeUnit, flow.ConvertBitsToInt()),
                    Display.FlowUnit,
                    rate.ConvertBitsToInt());
            }
        }

        #endregion Getters
    }
}
