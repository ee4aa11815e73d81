using System;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Helper
{
    /// <summary>
    /// Reading of the fields of a frame one after the other.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// The size bytes of the frame from index, which then moves past them.
        /// </summary>
        internal static byte[] GetValueFromFrame(byte[] frame, int size, ref int index)
        {
            byte[] value = new byte[size];
            Array.Copy(frame, index, value, 0, size);
            index += size;
            return value;
        }
    }
}
