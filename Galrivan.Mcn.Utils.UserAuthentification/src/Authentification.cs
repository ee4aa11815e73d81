using Galrivan.Mcn.Utils.UserAuthentification.User;
using Galrivan.Mcn.Utils.UserAuthentification.Utils;
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Galrivan.Mcn.Utils.UserAuthentification
{
    public class AuthentificationOnDpApiFile
    {
        /// <summary>
        /// Base d'utilisateurs stockée dans un fichier chiffré par la protection de données Windows
        /// </summary>
        public static IAuthentifiedUsersManager<U> Create<U>(string filePath, DataProtectionScope protectionScope, byte[] encryptionEntropy) where U : UserIdentity, new()
        {
            // The same scope and entropy must be given on every run. Data protected with other
            // values cannot be decrypted, and Load then fails with DataStoreAccessException.
            WindowsDataProtectionCipher cipher = new WindowsDataProtectionCipher(protectionScope, encryptionEntropy);
            var fileStore = new CryptedFileXmlDataStore<UsersCollection<U>>(filePath, cipher);

            // The manager starts with an empty collection. LoadUsersFromStore must be called
            // before existing users can be identified.
            return new AuthentifiedUsersManager<U>(fileStore);
        }
    }

    /// <summary>
    /// Gère l'ensemble des utilisateurs authentifiables par l'application
    /// </summary>
    /// <typeparam name="U"> Type des utilisateurs authentifiables</typeparam>
    internal class AuthentifiedUsersManager<U> : IAuthentifiedUsersManager<U> where U : UserIdentity, new()
    {
        /// <summary>
        /// Collection des users connus par l'application
        /// </summary>
        private UsersCollection<U> usersCollection = new UsersCollection<U>();
        /// <summary>
        /// Service d'import/export de la collection de users
        /// </summary>
        private readonly IDataStore<UsersCollection<U>> usersStore;

        public AuthentifiedUsersManager(IDataStore<UsersCollection<U>> store)
        {
            usersStore = store;
        }

        /// <summary>
        /// Charge la collection de users en mémoire
        /// </summary>
        public void LoadUsersFromStore()
        {
            // Chargement de la collection de users à partir d'un stockage permanant
            usersCollection = usersStore.Load();
        }

        /// <summary>
        /// Identifie un user avec les credentials fournies
        /// </summary>
        public U IdentifyUser(string userName, string password)
        {
            // Recherche du user avec le nom fourni
            var user = usersCollection.Get(userName);

            // Le mot de passe est-il valide?
            if (!user.ProtectedPassword.IsSamePassword(password))
            {
                // A wrong password raises AuthenticationException. An unknown name has already
                // raised ArgumentException from Get.
                throw new AuthenticationException();
            }

            return user;
        }

        /// <summary>
        /// Création d'un nouvel utilisateur
        /// </summary>
        public U CreateUser(string userName, string password)
        {
            // The new() constraint on U lets the manager build the user itself.
            var user = new U();
            user.Name = userName;
            user.ProtectedPassword = new ProtectedPassword(password);

            // Add throws ArgumentException on a duplicate name before the list changes. The new
            // user stays in memory only until SaveUsersToStore is called.
            usersCollection.Add(user);

            return user;
        }

        /// <summary>
        /// Supprime un user portant le nom donné
        /// </summary>
        public void RemoveUser(string userName)
        {
            // An unknown name throws ArgumentException here, so nothing is saved in that case.
            usersCollection.Remove(userName);

            // La liste de users est-elle modifiée, on la stocke dans le fichier
            usersStore.Save(usersCollection);
        }

        /// <summary>
        /// Supprime tous les users connus
        /// </summary>
        public void ClearAllUsers()
        {
            // The emptied collection is then written, replacing the whole file content.
            usersCollection.ClearAll();

            // La liste de users est-elle modifiée, on la stocke dans le fichier
            usersStore.Save(usersCollection);
        }

        /// <summary>
        /// Sauve la collection de users en état
        /// </summary>
        public void SaveUsersToStore()
        {
            usersStore.Save(usersCollection);
        }

        /// <summary>
        /// AsReadOnly wraps the list without copying it, so the view shows later changes. The user
        /// objects themselves stay writable.
        /// </summary>
        public IEnumerable<U> GetAllUsers()
        {
            // On renvoi une vu en lecture seule de la liste pour prévenir 
            // les modifications directes sans passer par le manager
            return usersCollection.Users.AsReadOnly();
        }
    }
}
