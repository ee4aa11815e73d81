using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore
{
    /// <summary>
    /// Null means the provider has no key for this product, so callers must check the result.
    /// </summary>
    public interface IDecryptionKeyProvider
    {
        /// <summary>
        /// Returns the decryption key of the device. If the KeyProvider haven't the key, it returns null. 
        /// </summary>
        /// <param name="productId">The ProductId of the device</param>
        /// <returns>The decryption key</returns>
        byte[] GetDecryptionKey(ProductId productId);
    }
}
