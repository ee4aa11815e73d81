/*
 * Loads users, reports whether they are loaded, and authenticates a user name and password.
 */
namespace Galrivan.RWCybleTool.Utils.UserAuthentification
{
    public interface IUsersManager
    {
        bool UsersLoaded { get; }

        void LoadUsers();

        void AuthentifyUser(string userName, string userPassword); 
    }
}
