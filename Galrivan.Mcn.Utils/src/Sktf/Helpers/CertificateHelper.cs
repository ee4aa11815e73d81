using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Galrivan.Mcn.Utils.Sktf.Helpers
{
    /// <summary>
    /// Finds a certificate of the current user's personal store by its friendly name, or its
    /// subject when it has none.
    /// </summary>
    public class CertificateHelper
    {
        /// <summary>
        /// The private key of the certificate; the caller disposes it.
        /// </summary>
        public RSACryptoServiceProvider GetCryptoProviderFromStore(string certificateName)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                var certificate = store.Certificates.Cast<X509Certificate2>().FirstOrDefault(cert => cert.HasPrivateKey &&
                    certificateName == (string.IsNullOrEmpty(cert.FriendlyName) ? cert.Subject : cert.FriendlyName));
                if (certificate == null)
                {
                    throw new ArgumentException("No certificate with a private key named " + certificateName, "certificateName");
                }

                return (RSACryptoServiceProvider)certificate.PrivateKey;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
