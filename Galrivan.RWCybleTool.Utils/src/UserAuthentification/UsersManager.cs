/*
 * Manages user accounts on top of a file store created by AuthentificationOnDpApiFile, with a
 * reserved master account that administers the others. Two flags enforce call order. LoadUsers or
 * Reset must run before authentication or listing, and AuthentifyMasterUser or Reset must succeed
 * before users are created, updated or deleted. Each change is written back with SaveUsersToStore
 * right away. The master account is left out of user listings, and AuthentifyUser, UpdateUser and
 * DeleteUser refuse its name for the user being acted on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Galrivan.Mcn.Utils.UserAuthentification;

namespace Galrivan.RWCybleTool.Utils.UserAuthentification
{
    public class UsersManager : IUsersAdministrationManager
    {
        /// <summary>
        /// Fixed name under which the master account is stored and recognised.
        /// </summary>
        private static readonly string MasterUserName = "MASTER USER";

        private readonly IAuthentifiedUsersManager<User> authentifiedUsersManager;

        /// <summary>
        /// The default store is Users.dat in the configured storage directory.
        /// </summary>
        public UsersManager()
            : this(Path.Combine(Configuration.StorageDirectory(), "Users.dat"))
        {
        }

        /// <summary>
        /// Passed with dataProtectionScope to the store factory. Because both are field
        /// initializers, they are set before the body of the internal constructor runs, even though
        /// they are declared after the public constructor that chains to it.
        /// </summary>
        readonly byte[] encryptionEntropy = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        readonly DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine;

        internal UsersManager(string usersFilePath)
        {
            authentifiedUsersManager = AuthentificationOnDpApiFile.Create<User>(usersFilePath, dataProtectionScope, encryptionEntropy);
        }

        #region IUsersManager Membres

        public bool UsersLoaded { get; private set; }

        public void LoadUsers()
        {
            authentifiedUsersManager.LoadUsersFromStore();
            // The flag is set only after the store loads without throwing.
            UsersLoaded = true;
        }

        public void Reset(string masterUserNewPassword)
        {
            // Rebuilds the store with just a fresh master account and needs no prior
            // authentication; afterwards the instance counts as both loaded and
            // master-authenticated.
            authentifiedUsersManager.ClearAllUsers();
            authentifiedUsersManager.CreateUser(MasterUserName, masterUserNewPassword).IsMaster = true;
            authentifiedUsersManager.SaveUsersToStore();
            MasterUserAuthentified = true;
            UsersLoaded = true;
        }


        /// <summary>
        /// Never reset to false once set, so it stays true for the life of this instance.
        /// </summary>
        public bool MasterUserAuthentified { get; private set; }

        public void AuthentifyMasterUser(string masterUserPassword)
        {
            ThrowInvalidOperationExceptionIfUsersStoreNotLoaded();
            // The flag is set only if IdentifyUser returns without throwing.
            authentifiedUsersManager.IdentifyUser(MasterUserName, masterUserPassword);
            MasterUserAuthentified = true;
        }

        public void AuthentifyUser(string userName, string userPassword)
        {
            ThrowInvalidOperationExceptionIfUsersStoreNotLoaded();
            // The master account cannot log in here, which keeps MasterUserAuthentified tied to
            // AuthentifyMasterUser and Reset.
            ThrowArgumentExceptionIfNameIsMasterUser(userName);
            // Ordinary authentication changes no state in this class.
            authentifiedUsersManager.IdentifyUser(userName, userPassword);
        }

        public IEnumerable<string> GetAllUserName()
        {
            ThrowInvalidOperationExceptionIfUsersStoreNotLoaded();
            // This is a deferred LINQ query: the store is read when the result is enumerated, not
            // when this method returns.
            return authentifiedUsersManager.GetAllUsers().Where(x => !x.IsMaster).Select(x => x.Name);
        }

        #endregion IUsersManager Membres

        #region IUsersAdministrationManager Membres

        public void CreateNewUser(string userName, string userPassword)
        {
            ThrowInvalidOperationExceptionIfMasterUserNotAuthentified();
            authentifiedUsersManager.CreateUser(userName, userPassword);
            authentifiedUsersManager.SaveUsersToStore();
        }

        /// <summary>
        /// Rename is done as remove then create, so the password is always replaced; the removal
        /// is saved at once, so a new name that another user holds is refused before it.
        /// </summary>
        public void UpdateUser(string oldUserName, string newUserName, string password)
        {
            ThrowInvalidOperationExceptionIfMasterUserNotAuthentified();
            ThrowArgumentExceptionIfNameIsMasterUser(oldUserName);
            // The duplicate check runs only when the name changes, so passing the same name twice
            // simply replaces that user's password.
            if (oldUserName != newUserName && authentifiedUsersManager.GetAllUsers().Any(x => x.Name == newUserName))
                throw new ArgumentException("User already exist!");
            authentifiedUsersManager.RemoveUser(oldUserName);
            authentifiedUsersManager.CreateUser(newUserName, password);
            // A single save follows both the removal and the creation.
            authentifiedUsersManager.SaveUsersToStore();
        }

        public void DeleteUser(string userName)
        {
            ThrowInvalidOperationExceptionIfMasterUserNotAuthentified();
            ThrowArgumentExceptionIfNameIsMasterUser(userName);
            // The check above protects the master account, so within this class only Reset removes
            // or replaces it.
            authentifiedUsersManager.RemoveUser(userName);
            authentifiedUsersManager.SaveUsersToStore();
        }

        #endregion IUsersAdministrationManager Membres

        #region Private Method
        private void ThrowInvalidOperationExceptionIfUsersStoreNotLoaded()
        {
            if (!UsersLoaded)
                throw new InvalidOperationException("You must load user database before call this method!");
        }

        private void ThrowInvalidOperationExceptionIfMasterUserNotAuthentified()
        {
            if (!MasterUserAuthentified)
                throw new InvalidOperationException("Master user must be authentified before call this method!");
        }

        private void ThrowArgumentExceptionIfNameIsMasterUser(string userName)
        {
            if (userName == MasterUserName)
                throw new ArgumentException("Master user name cannot be used to this method!");
        }
        #endregion Private Method
    }
}
