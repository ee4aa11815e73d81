using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Galrivan.RWCybleTool.Manager.Utils.Security.Pgp;
using Org.BouncyCastle.Bcpg.OpenPgp;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Helper
{
    /// <summary>
    /// Recognises the meter key files and imports them into the key store.
    /// </summary>
    public static class CryptorFileHelper
    {
        /// <summary>
        /// Kind of the file: an XML file by its root element, else a PGP file when it holds PGP
        /// packets; Unknown for anything else, a missing file included.
        /// </summary>
        public static CryptoFileType FileType(string path)
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(path);
                switch (doc.DocumentElement.LocalName)
                {
                    case Bkmc.Constants.XmlRootTag:
                        return CryptoFileType.Bkmc;
                    case Sktf.Constants.XmlRootTag:
                        return CryptoFileType.Sktf;
                    case Sktf.Constants.XmlMappingRootTag:
                        return CryptoFileType.SktfMapping;
                    case Sktf.Constants.XmlRsaKeyRootTag:
                        return CryptoFileType.SktfRsaKey;
                }
                return CryptoFileType.Unknown;
            }
            catch (XmlException)
            {
                return IsPgp(path) ? CryptoFileType.Pgp : CryptoFileType.Unknown;
            }
            catch (Exception)
            {
                return CryptoFileType.Unknown;
            }
        }

        private static bool IsPgp(string path)
        {
            try
            {
                using (Stream stream = File.OpenRead(path))
                {
                    return new PgpObjectFactory(PgpUtilities.GetDecoderStream(stream)).NextPgpObject() != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Names of the certificates of the current user's personal store.
        /// </summary>
        public static IEnumerable<string> LoadCertificates()
        {
            return new WindowsCertifitates().LoadCertificates();
        }

        /// <summary>
        /// Imports the key file into the key store by its kind: a BKMC export with the named
        /// certificate (or the certificate file and its password when loadFromFile), a SKTF file
        /// with the certificate, the .upk key and the optional mapping file, a PGP file with the
        /// passphrase in certificate, the secret key ring in upkFile and the optional verification
        /// key in mappingIdFile. Each key read goes to log, each error to logError.
        /// </summary>
        public static void DecryptFile(string path, string certificate, string upkFile, string mappingIdFile,
                                       Action<string> log, Action<string> logError,
                                       string certificateFile, bool loadFromFile, string certPass)
        {
            try
            {
                switch (FileType(path))
                {
                    case CryptoFileType.Bkmc:
                        CryptographyFactory.GetBkmc().DecryptFile(path, loadFromFile ? certificateFile : certificate, log, loadFromFile, certPass);
                        break;
                    case CryptoFileType.Sktf:
                        CryptographyFactory.GetSktf().LoadKeys(log, path, certificate, upkFile, mappingIdFile);
                        break;
                    case CryptoFileType.Pgp:
                        new PgpCryptography(CryptographyFactory.GetStore()).LoadKeys(log, logError, path, certificate, upkFile, mappingIdFile);
                        break;
                    default:
                        logError(path);
                        break;
                }
            }
            catch (Exception e)
            {
                CryptographyFactory.GetStore().LogLoadFileException(path, e);
                logError(e.Message);
            }
        }
    }
}
