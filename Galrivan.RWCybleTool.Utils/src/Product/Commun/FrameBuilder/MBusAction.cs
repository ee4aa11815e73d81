/*
 * A request carrying a caller-supplied payload and a fixed CI field of 0xA5. The payload array is
 * kept by reference, and FRM_ACTION exposes the same constant value publicly.
 */
using Galrivan.RWCybleTool.Utils.Frames.FrameBuilders;


namespace Galrivan.RWCybleTool.Utils.Product.Commun.FrameBuilder
{
    public class MBusAction : IMBusRequest
    {
        /// <summary>
        /// Frm action
        /// </summary>
        public const byte FRM_ACTION = 0xA5;
        private const byte CiField = 0xA5;

        private readonly byte[] data;

        public byte CIField
        {
            get { return CiField; }
        }

        public byte[] Data
        {
            get { return data; }
        }

        public MBusAction(byte[] data)
        {
            this.data = data;
        }
    }
}
