using System.Security.Cryptography;

namespace Galrivan.Mcn.Utils.Sktf
{
    /// <summary>
    /// Reads secure key transfer files.
    /// </summary>
    public interface ISktfLoader
    {
        /// <summary>
        /// Reads the file, checks its signature with the public key of the sender and decrypts
        /// its keys with the private key of the receiver.
        /// </summary>
        SktfData LoadSktf(string path, RSAParameters senderPublicKey, RSACryptoServiceProvider receiverKey);
    }
}
