/*
 * Extends IEncryptionKeyProvider with lookups that return key bytes for a product id, by fixed
 * role or by KeyType, and for an AbstractDeviceId by KeyType.
 */
using Galrivan.MBusDriver.API.Customization;
using Galrivan.RWCybleTool.Utils.Security.Meters;
using Galrivan.Mcn.Utils.KeyStore;

namespace Galrivan.RWCybleTool.Utils.Security.KeyStore
{
    public interface IKeyProvider : IEncryptionKeyProvider
    {
        byte[] GetDecryptionKey(IProductId productId);

        byte[] GetEncryptionKey(IProductId nodeAddress);

        byte[] GetSignatureKey(IProductId nodeAddress);

        byte[] GetKey(IProductId nodeAddress, KeyType keyType);

        byte[] GetKey(AbstractDeviceId miu, KeyType keyType);
    }
}
