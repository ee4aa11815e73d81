/*
 * Volume unit choices for the tool; lowercase m3 is an alias of M3, so both hold value 0, and L is
 * 1.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Utils
{
    /// <summary>
    /// Unit used in Cyble Tool
    /// </summary>
    public static class Units
    {
        #region Subclass

        public enum VolumeUnits
        {
            [EnumInformation("m3", true)]
            M3,
            [EnumInformation("L", true)]
            L,
            m3 = M3
        }

        #endregion

    }
}
