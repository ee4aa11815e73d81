/*
 * Adds master-user administration to user management: a flag showing whether the master user is
 * authenticated, master authentication, listing, creating, renaming and deleting users, and a
 * reset taking a new master password.
 */
using System.Collections.Generic;

namespace Galrivan.RWCybleTool.Utils.UserAuthentification
{
    public interface IUsersAdministrationManager : IUsersManager
    {
        bool MasterUserAuthentified { get; }
        void AuthentifyMasterUser(string masterUserPassword);
        
        IEnumerable<string> GetAllUserName();

        void CreateNewUser(string userName, string userPassword);
        void UpdateUser(string oldUserName, string newUserName, string password);
        void DeleteUser(string userName);

        void Reset(string masterUserNewPassword);
    }
}
