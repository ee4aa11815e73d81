/*
 * Four standards, the wireless and plain forms of OMS and DSMR, each tagged with a text key
 * through EnumInformationAttribute.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    public enum StandardModes
    {
        [EnumInformationAttribute("StandardOMSWireless", true)]
        OmsWireless = 0,
        [EnumInformationAttribute("StandardDSMRWireless", true)]
        DsmrWireless,
        [EnumInformationAttribute("OMS", true)]
        Oms,
        [EnumInformationAttribute("DSMR", true)]
        Dsmr
    }
}
