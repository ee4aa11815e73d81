using Galrivan.Mcn.Utils.UserAuthentification.User;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Galrivan.Mcn.Utils.UserAuthentification.User
{
    /// <summary>
    /// Mot de passe protégé par hachage avec salage
    /// </summary>
    [Serializable]
    public sealed class ProtectedPassword
    {
        /// <summary>
        /// XmlSerializer needs this constructor and then sets Hash and Salt through their setters.
        /// </summary>
        public ProtectedPassword()
        {

        }
        public ProtectedPassword(string password)
        {
            Secure(password);
        }

        /// <summary>
        /// Public setters let XmlSerializer write and restore both arrays.
        /// </summary>
        public byte[] Hash { get; set; }
        public byte[] Salt { get; set; }

        private void Secure(string password)
        {
            // A fresh salt on every call gives two users with the same password different hashes.
            this.Salt = GenerateSalt();
            this.Hash = HashWithSalt(password, this.Salt);
        }

        /// <summary>
        /// Salt and Hash must both be set, and password must not be null, or Concat or GetBytes
        /// throws.
        /// </summary>
        internal bool IsSamePassword(string password)
        {
            // Hachage du mot de passe passé en clair avec en salage le sel de
            // l'utilisateur
            // Puis comparaison avec le mot de passe hacher au préalable afin de
            // vérifier le mot de passe
            return (HashWithSalt(password, Salt)).SequenceEqual(Hash);
        }

        /// <summary>
        /// Génère un sel à usage unique
        /// </summary>
        private byte[] GenerateSalt()
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                // Every salt is 32 random bytes.
                var buffer = new byte[32];
                rng.GetBytes(buffer);

                return buffer;
            }
        }

        private byte[] HashWithSalt(string toBeHashed, byte[] salt)
        {
            // Convertit le mot de passe en clair en un tableau d'octet non signé 
            // encoder en UTF-8
            var toBeHashedAsBytes = Encoding.UTF8.GetBytes(toBeHashed);

            // Password bytes come first, then the salt. Changing this order or the encoding
            // invalidates every stored hash. For example, a 5-byte password gives a 37-byte input
            // and always a 32-byte hash.
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                // Concaténation du sel et du mot de passe en un seul tableau
                //  d'octet 
                byte[] toBeHashedWithSalt = toBeHashedAsBytes.Concat(salt).ToArray();

                // Calcule le hash de ce nouveau tableau d'octets
                return sha256.ComputeHash(toBeHashedWithSalt);
            }
        }
    }
}
