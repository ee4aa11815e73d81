/*
 * UserModes lists eight user profiles with default numbering; UserRights lists six rights areas,
 * ending with All, each tagged through EnumInformationAttribute with a text key and a true flag.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    public enum UserModes
    {
        Manufacturer, Expert, ReadWrite, ReadOnly, Developpement, Greentee, Literal, Supervisor
    }

    public enum UserRights
    {
        [EnumInformationAttribute("UserRightEnhancedFrame", true)]
        EnhancedFrame,
        [EnumInformationAttribute("UserRightData", true)]
        Data,
        [EnumInformationAttribute("UserRightFrames", true)]
        Frames,
        [EnumInformationAttribute("UserRightParameters", true)]
        Parameters,
        [EnumInformationAttribute("UserRightLogger", true)]
        Logger,
        [EnumInformationAttribute("UserRightAll", true)]
        All
    }
}
