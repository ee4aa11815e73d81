using Galrivan.Mcn.Utils.UserAuthentification.User;
using System.Collections.Generic;

namespace Galrivan.Mcn.Utils.UserAuthentification
{
    /// <summary>
    /// U is covariant, so a manager of a derived user type can be used as a manager of
    /// UserIdentity.
    /// </summary>
    public interface IAuthentifiedUsersManager<out U> where U : UserIdentity, new()
    {
        /// <summary>
        /// Identify a user by checking the given name and password against the known users
        /// </summary>
        U IdentifyUser(string userName, string password);
        /// <summary>
        /// In the shown manager the new user is only persisted by SaveUsersToStore, unlike
        /// RemoveUser.
        /// </summary>
        U CreateUser(string userName, string password);
        void RemoveUser(string userName);
        /// <summary>
        /// Remove all users from the store
        /// </summary>
        void ClearAllUsers();
        /// <summary>
        /// Load users objects from store
        /// </summary>
        void LoadUsersFromStore();
        /// <summary>
        /// Save users objects
        /// </summary>
        void SaveUsersToStore();
        IEnumerable<U> GetAllUsers();
    }
}
