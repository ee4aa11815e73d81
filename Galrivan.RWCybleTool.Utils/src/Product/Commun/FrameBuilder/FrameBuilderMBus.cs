/*
 * Builds the 4-byte payloads of lock and unlock requests and wraps each in an MBusAction, with the
 * payload starting 0x40 for lock and 0x80 for unlock. LockMode returns Lock whenever unlock is
 * false, without reading the device or the total flag. Otherwise UnLock reads a 16-bit value from
 * the device, using data item 8 when total is set and 9 otherwise, and stores it low byte first in
 * bytes 2 and 3.
 */
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames.FrameBuilders;

namespace Galrivan.RWCybleTool.Utils.Product.Commun.FrameBuilder
{
    internal class FrameBuilderMBus
    {
        #region Lock

        /// <summary>
        /// lock mode
        /// </summary>
        /// <returns></returns>
        public IMBusRequest Lock()
        {
            return new MBusAction(new byte[]{0x40,0x00,0x00,0x00});
        }

        #endregion

        #region Unlock
        /// <summary>
        /// Unlock
        /// </summary>
        /// <param name="miu">miu ref</param>
        /// <param name="total">total reset</param>
        /// <returns>unlock command</returns>
        public IMBusRequest UnLock(ICyble miu,bool total)
        {
            var MBusAction_data = new byte[] { 0x80, 0x00, 0x00, 0x00 };
            var pass = (ushort)miu.GetDataValue(total ? 8 : 9);
            // Example: a value of 0x1234 gives 0x34 and then 0x12, so the payload becomes 0x80,
            // 0x00, 0x34, 0x12.
            MBusAction_data[2] = (byte)(pass & 0xff);
            MBusAction_data[3] = (byte)((pass >> 8) & 0xff);
          
            return new MBusAction(MBusAction_data);
        }
        #endregion

        #region Internal
        /// <summary>
        /// lock/unlock with lock infos
        /// </summary>
        /// <param name="miu">miu ref</param>
        /// <param name="unlock">unlock</param>
        /// <param name="total">total</param>
        /// <returns>request</returns>
        internal IMBusRequest LockMode(ICyble miu, bool unlock = false, bool total = false)
        {
            if (!unlock)
            {
                return Lock();
            }
            return UnLock(miu,total);
        }
        #endregion
    }
    
}
