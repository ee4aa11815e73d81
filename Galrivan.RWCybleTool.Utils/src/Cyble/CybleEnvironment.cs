/*
 * Configuration choices for a product: billing, flow, Fdr, module link, generation and display
 * units, most numbered from zero in declared order.
 */
namespace Galrivan.RWCybleTool.Utils.Cyble
{
    public enum EnumBillingType
    {
        Disabled,
        Monthly,
        BiMonthly,
        Free,
        /// <summary>
        /// Disable equals Disabled (0) and Quaterly equals Free (3), so a stored 3 cannot tell
        /// Quaterly from Free.
        /// </summary>
        Disable = Disabled,
        Quaterly = Free
    }

    public enum EnumFlowConfig
    {
        Instantaneous, Average
    }

    public enum EnumFlowPeriod
    {
        Monthly, Weekly, Daily, Hourly
    }


    public enum EnumFlowUnit : int
    {
        Meter3Hour, ImpGalMin, UsGalMin, CuFtMin
    }

    public enum EnumFdr : int
    {
        Fdr56, Fdr108PositiveOnly, Fdr108, Fdr216PositiveOnly, Fdr216
    }

    public enum EnumModuleCom : int
    {
        OmsRF, MBusWired
    }

    public enum EnumProductGeneration
    {
        /// <summary>
        /// Values are generation numbers, not positions; they match ProductTypeByVersion's 20, 35,
        /// 40 and 64, with Intelis at 50 extra.
        /// </summary>
        MBusV2 = 20,
        Oms = 40,
        Dsmr2 = 35,
        Dsmr4 = 64,
        Intelis = 50
    }

    public enum EnumVolumeUnit : int
    {
        Meter3, ImpGal, UsGal, CuFt
    }

    public enum EnumFdrUnit : int
    {
        Fdr1Turn, Fdr10Turns, Fdr100Turns, Fdr1000Turns, Fdr10000Turns
    }

    public enum EnumHourFormat : int
    {
        H24, H12
    }

    public enum EnumTemperatureUnit : int
    {
        Celsius, Fahrenheit
    }
}
