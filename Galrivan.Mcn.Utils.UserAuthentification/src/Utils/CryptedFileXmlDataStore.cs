using System;
using System.Text;
using System.IO;

namespace Galrivan.Mcn.Utils.UserAuthentification.Utils
{
    /// <summary>
    /// Stores T as UTF-8 XML encrypted by the given cipher. Load needs the same cipher settings
    /// that Save used.
    /// </summary>
    public class CryptedFileXmlDataStore<T>: IDataStore<T>
    {
        /// <summary>
        /// Chemin du fichier de stockage
        /// </summary>
        private readonly string filePath;
        private readonly ICipher cipher;

        public CryptedFileXmlDataStore(string filePath, ICipher cipher)
        {
            this.filePath = filePath;
            this.cipher = cipher;
        }

        /// <summary>
        /// Sauve la donnée dans un stockage permanent
        /// </summary>
        public void Save(T data)
        {
            // WriteAllBytes replaces the whole file. Any failure in serializing, encrypting or
            // writing surfaces as DataStoreAccessException, with the cause inside.
            try
            {
                // Sérialise l'objet en XML
                var toSerialize = XmlSerializerHelper.ObjectToXmlText(data);
                
                 // Converti le texte sérialisé en tableau d'octet
                var toProtect = Encoding.UTF8.GetBytes(toSerialize);

                // chiffre le tableau d'octet avec l'algo spécifié
                var cryptedData = cipher.Encrypt(toProtect);

                //sauve le tableau d'octets protégé dans un fichier
                File.WriteAllBytes(filePath, cryptedData);
            }
            catch (Exception ex)
            {
                throw new DataStoreAccessException(ex);
            }
        }

        /// <summary>
        /// Charge la donnée à partir d'un stockage permanent
        /// </summary>
        public T Load()
        {
            try
            {
                // A missing file ends up as DataStoreAccessException, so on a first run a Save is
                // needed before Load can succeed.
                var protectedXmlText = File.ReadAllBytes(filePath);
                var clearTextXml = cipher.Decrypt(protectedXmlText);
   
                // Decoding must stay UTF-8 to match the encoding used by Save.
                return XmlSerializerHelper.XmlTextToObject<T>(Encoding.UTF8.GetString(clearTextXml));
            }
            catch (Exception ex)
            {
                throw new DataStoreAccessException(ex);
            }
        }
    }
}
