/*
 * Provides the wired M-Bus product knowledge as shared single instances, whatever product type or
 * norm is asked for. The factory's static Wireless flag picks the volume converter and is also
 * read by WiredProductProfile.MBusType. WiredDataDictionary turns a data id into its MBusDataId
 * name and then into a resource string. WiredParametersConfig maps ParamReference values to
 * configuration block references in both directions and takes block sizes from ConfigReadFrame.
 */
using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Frames.Data;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.MBus.Data;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Reference = Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler.InteliswMBusConfigParser.Reference;

namespace Galrivan.RWCybleTool.Managers.ProductLoading
{
    /// <summary>
    /// The product knowledge of the wired M-Bus meters: data names, configuration layout and volume
    /// conversion.
    /// </summary>
    public class ManagerFactoryImpl : ManagerFactoryBase
    {
        /// <param name="wireless">Whether the meters are reached by wireless M-Bus; false on the wired line</param>
        public ManagerFactoryImpl(bool wireless)
        {
            // Wireless is static, so the factory constructed last decides it for every reader,
            // factories built earlier included.
            Wireless = wireless;
        }

        public static bool Wireless { get; private set; }

        public override IDataDictionary DataDictionary()
        {
            return WiredDataDictionary.Instance;
        }

        /// <summary>
        /// Product type and norm are ignored, so every product shares one dictionary.
        /// </summary>
        public override IDataDictionary DataDictionary(ProductType productType, FrameManager.Norm norm)
        {
            return WiredDataDictionary.Instance;
        }

        public override IParametersConfig ParametersConfig(ProductType productType)
        {
            return WiredParametersConfig.Instance;
        }

        public override IVolumeConverter VolumeConverter()
        {
            // True selects the OmsRF converter and false the MBusWired one, so this follows
            // whatever the latest constructor set.
            return Galrivan.RWCybleTool.Utils.Converters.VolumeConverter.Converter(Wireless ? EnumModuleCom.OmsRF : EnumModuleCom.MBusWired);
        }
    }

    /// <summary>
    /// Names of the data ids (MBusDataId) of the meters, from the resources.
    /// </summary>
    public class WiredDataDictionary : IDataDictionary
    {
        public static readonly WiredDataDictionary Instance = new WiredDataDictionary();

        public string Name(int dataId)
        {
            var id = ((MBusDataId)dataId).ToString();
            // When the resource holds no string for the name, the enum name itself is returned, so
            // a name is never null.
            return MBusWiredManager.Resources.ResxStrings.ResourceManager.GetString(id, MBusWiredManager.Resources.ResxStrings.Culture) ?? id;
        }
    }

    /// <summary>
    /// The parameter references of the configuration blocks (ConfigReadFrame's layout).
    /// </summary>
    public class WiredParametersConfig : IParametersConfig
    {
        public static readonly WiredParametersConfig Instance = new WiredParametersConfig();

        /// <summary>
        /// Some blocks are shared: MonthlyLeakage and YearlyLeakage both map to LEAKAGE, and
        /// TimeOfUse1 and TimeOfUse2 both map to TIME_OF_USE. Going from a block id back to a
        /// reference can therefore give only one of each pair.
        /// </summary>
        private static readonly Dictionary<ParamReference, Reference> blocks = new Dictionary<ParamReference, Reference>
        {
            { ParamReference.Volume, Reference.VOLUME },
            { ParamReference.Pulse, Reference.PULSE_WEIGHT },
            { ParamReference.CustomerId, Reference.CUSTOMER_ID },
            { ParamReference.Date, Reference.DATE_TIME },
            { ParamReference.PrimaryAdd, Reference.PRIMARY_ADDRESS },
            { ParamReference.ResetAlarm, Reference.ALARMS },
            { ParamReference.MonthlyLeakage, Reference.LEAKAGE },
            { ParamReference.YearlyLeakage, Reference.LEAKAGE },
            { ParamReference.PeakThreshold, Reference.PEAK_FLOW_THRESHOLD },
            { ParamReference.TimeOfUse1, Reference.TIME_OF_USE },
            { ParamReference.TimeOfUse2, Reference.TIME_OF_USE },
            { ParamReference.CustomerBilling, Reference.BILLING },
            { ParamReference.VolumeAboveThreshold, Reference.VOLUME_ABOVE_THRESHOLD },
            { ParamReference.VolumeBelowThreshold, Reference.VOLUME_BELOW_THRESHOLD },
            { ParamReference.Encrypted, Reference.ENCRYPTION },
            { ParamReference.Install, Reference.INSTALL },
            { ParamReference.FlowK, Reference.US_K_FLOW_SENSITIVITY },
            { ParamReference.FlowCLQ, Reference.US_CLQ_FLOW_SENSITIVITY },
            { ParamReference.MeterInfoManuf, Reference.US_TYPES_N_RATIO },
            { ParamReference.DisplayConfig, Reference.DISPLAY },
            { ParamReference.Medium, Reference.MEDIUM },
            { ParamReference.Uncorrected, Reference.UNCORRECTED },
            { ParamReference.PulseValuex10, Reference.PULSE_X10 }
        };

        public bool IsKnown(ParamReference id)
        {
            return blocks.ContainsKey(id);
        }

        public bool IsA(IDataParameter elem, ParamReference reference)
        {
            // The IsKnown check keeps an unknown reference, whose ToInt is -1, from matching an
            // element whose Id is -1.
            return elem != null && IsKnown(reference) && elem.Id == ToInt(reference);
        }

        public int ToInt(ParamReference reference)
        {
            // -1 marks a reference that has no configuration block.
            return IsKnown(reference) ? (int)blocks[reference] : -1;
        }

        public ParamReference ToReference(int id)
        {
            // An id held by several keys gives the first key the dictionary enumerates, and an id
            // with no block gives Unknown. For example, the LEAKAGE id yields one of
            // MonthlyLeakage and YearlyLeakage.
            return blocks.Where(arg => (int)arg.Value == id).Select(arg => arg.Key).DefaultIfEmpty(ParamReference.Unknown).First();
        }

        public int FrameBlockSize(int id)
        {
            // Uses the same ConfigReadFrame layout as WiredProductProfile.GetBlockSize, so both
            // report the same size for an id.
            return ConfigReadFrame.Length(id);
        }
    }
}
