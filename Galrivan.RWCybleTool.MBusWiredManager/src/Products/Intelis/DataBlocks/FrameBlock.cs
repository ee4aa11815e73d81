using System.Collections.Generic;
using System.Linq;

namespace Galrivan.RWCybleTool.MBusWiredManager.Products.Intelis.DataBlocks
{
    /// <summary>
    /// A numbered data frame of a meter, which a frame select (CI 50) makes the next answer.
    /// </summary>
    public class FrameBlock
    {
        public FrameBlock(byte number)
        {
            Number = number;
        }

        public byte Number { get; private set; }

        /// <summary>
        /// The frames 0 to max - 1.
        /// </summary>
        public static IList<FrameBlock> GetFramesList(int max)
        {
            return Enumerable.Range(0, max).Select(n => new FrameBlock((byte)n)).ToList();
        }

        public override string ToString()
        {
            return string.Format(Resources.ResxStrings.FrameNumber, Number);
        }
    }
}
