/*
 * Encrypts and decrypts byte arrays with Windows data protection (ProtectedData), using a scope
 * and entropy fixed at construction.
 */
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Galrivan.Mcn.Utils.UserAuthentification.Utils
{
    public class WindowsDataProtectionCipher: ICipher
   {
      /// <summary>
      /// With CurrentUser, only the same Windows account can decrypt; with LocalMachine, any
      /// account on that machine can.
      /// </summary>
      private readonly DataProtectionScope protectionScope;
      /// <summary>
      /// Extra secret mixed into protection; Decrypt needs the same entropy and scope that Encrypt
      /// used, or Unprotect throws.
      /// </summary>
      private readonly byte[] encryptionEntropy;

            public WindowsDataProtectionCipher(DataProtectionScope protectionScope, byte[] encryptionEntropy)
      {
         this.protectionScope = protectionScope;
         this.encryptionEntropy = encryptionEntropy;
      }

      public byte[] Encrypt(byte[] plainData)
      {
         return ProtectedData.Protect(plainData, encryptionEntropy, protectionScope);
      }

      public byte[] Decrypt(byte[] cryptedData)
      {
         return ProtectedData.Unprotect(cryptedData, encryptionEntropy, protectionScope);
      }
   }
}
