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
        Unknown = 0xFF
    }
}
