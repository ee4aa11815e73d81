using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Product.Intelis;

namespace Galrivan.RWCybleTool.MBusWiredManager.Products.Helpers
{
    /// <summary>
    /// Which meters the tool can work with.
    /// </summary>
    public static class CybleMappingHelper
    {
        /// <summary>
        /// A meter whose product is known; otherwise the user is told when showMessage and a
        /// meter was given (with none, the user has been told that nobody answered).
        /// </summary>
        public static bool CanManageVersion(ICyble miu, bool showMessage)
        {
            bool managed = miu != null && miu.ProductType != ProductType.Unknown;
            if (!managed && showMessage && miu != null)
            {
                Logger.UIMessage(Resources.ResxStrings.VersionNotManaged, miu.Id, false, false);
            }
            return managed;
        }

        /// <summary>
        /// An Intelis meter on the wired M-Bus, whose display can be set up.
        /// </summary>
        public static bool CanManageIntelisMBus(ICyble miu)
        {
            return miu != null && IntelisHelper.IsIntelis(miu) && miu.ProductProfile != null && miu.ProductProfile.MBusType == MBusType.MBus;
        }
    }
}
