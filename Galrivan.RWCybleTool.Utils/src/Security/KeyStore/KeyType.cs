/*
 * Key roles with explicit codes 0x80, 0x81 and 0x54 rather than sequential values.
 */
namespace Galrivan.RWCybleTool.Utils.Security.KeyStore
{
    public enum KeyType
    {
        EncryptionKeyType = 0x80,
        DecryptionKeyType = 0x81,
        SignatureKeyType = 0x54
    }
}
