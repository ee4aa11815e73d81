using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Desktop.Model
{
    /// <summary>
    /// The meters being worked on (configuration page opened): the exchange with each is ended before
    /// another view is shown.
    /// </summary>
    internal class OperatingCybleManager
    {
        private static readonly OperatingCybleManager instance = new OperatingCybleManager();

        private readonly List<string> operating = new List<string>();

        public static OperatingCybleManager GetInstance()
        {
            return instance;
        }

        public void Add(ICyble miu)
        {
            if (miu != null && !operating.Contains(miu.Id))
            {
                operating.Add(miu.Id);
            }
        }

        /// <summary>
        /// Ends the exchange with the meter if it is worked on, which puts it back in its initial
        /// mode; true when it may be left.
        /// </summary>
        public bool SinglePutInInitialMode(ICyble miu)
        {
            if (miu == null || !operating.Remove(miu.Id))
            {
                return true;
            }
            FrameManager.GetInstance().EndExchange(miu.Id);
            return true;
        }
    }
}
