/*
 * Loads a .upk file as XML, checks that its root is RSAKeyValue, and returns only the public part
 * of the key it holds.
 */
using System.Security.Cryptography;
using System.Xml;
using Galrivan.Mcn.Utils.Sktf;

namespace Galrivan.Mcn.Utils.Sktf.Helpers
{
    /// <summary>
    /// Reads a .upk file: an RSA public key in the XML form &lt;RSAKeyValue&gt;.
    /// </summary>
    public class RsaParametersHelper
    {
        public RSAParameters GetRsaParametersFromUpk(string upkFilePath)
        {
            var doc = new XmlDocument();
            doc.Load(upkFilePath);
            if (doc.DocumentElement == null || doc.DocumentElement.Name != "RSAKeyValue")
            {
                throw new InvalidFileFormatException("Not an RSA key file: " + upkFilePath);
            }

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(doc.OuterXml);
                // ExportParameters(false) keeps only the modulus and exponent, even when the file
                // also holds private fields.
                return rsa.ExportParameters(false);
            }
        }
    }
}
