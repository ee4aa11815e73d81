using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames.FrameBuilders;

namespace Galrivan.RWCybleTool.Utils.Product.Commun.FrameBuilder
{
    /// <summary>
    /// Frame Builder 
    /// </summary>
    public static class CommunFrameBuilder
    {
        #region Private Member

        /// <summary>
        /// Mbus Builder
        /// </summary>
        private static FrameBuilderMBus mbusBuilder;
        #endregion
 
        #region Constructor
        /// <summary>
        /// Static constructor
        /// </summary>
        static CommunFrameBuilder()
        {
            // One shared builder serves all calls; it keeps no state of its own.
            mbusBuilder = new FrameBuilderMBus();     
        }
        #endregion

        #region Public Member
        /// <summary>
        /// Get LockMode Command
        /// </summary>
        /// <param name="miu">cyble reference</param>
        /// <param name="unlock">unclocked</param>
        /// <param name="total">reset total</param>
        /// <returns>Lock Mode command</returns>
        public static IMBusRequest LockMode(ICyble miu, bool unlock = false, bool total = false)
        {
            // With unlock left false a lock command is always returned, and both miu and total are
            // ignored.
            return mbusBuilder.LockMode(miu,unlock,total);
        }
        #endregion
    }
}
