using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.Utils.Product
{
    /// <summary>
    /// The values are byte codes, so each product maps to a single byte. Unknown is 0xFF.
    /// </summary>
    public enum ProductType : byte
    {
        CfEcho2 = 0x00,
        Echodis = 0x05,

        /// <summary>
        /// This code lies out of order with the others at 0xFD, next to the Galrivan and Unknown
        /// codes.
        /// </summary>
        MBusCybleV1_4 = 0xFD,
        MBusCybleV2 = 0x0B,

        IntelisMBus = 0x26,
        IntelisRf = 0x30,
        InteliswMBus = 0x41,

        CybleSC = 0x36,

        Galrivan = 0xFE,
        Unknown = 0xFF,

        Intelis = 0x60,
        MBusWired = 0x61,
        M_BUSINTERFACE = 0x62,
        MinoDt = 0x63,
        Centralino = 0x64,
        Coria = 0x65,
        Standalone = 0x66,
        Pulse = 0x67,
        Switch = 0x68,
        Swan = 0x69,
        WATER_METER_CX = 0x6A,
        WAN_RPT_1_XN = 0x6B,
        /// <summary>
        /// Families of configuration: Cyble modules of the Intelis configuration, Namur Cyble, M-Bus
        /// Cyble of the ESMR5 and DSMR norms.
        /// </summary>
        RFMCyble = 0x70,
        SoantCyble = 0x71,
        NamurCyble = 0x72,
        Esmr5Cyble = 0x73
    }
}
