using System;
using System.IO;
using System.Security.Authentication;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.UserAuthentification;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// Jobs 2 and 22-24 below the user interface: the program's users file, Users.dat in the
    /// shared settings folder.
    /// </summary>
    public class UsersManagerTests : IDisposable
    {
        private readonly SharedFolderFile usersFile = new SharedFolderFile("Users.dat");

        public void Dispose()
        {
            usersFile.Dispose();
        }

        [Fact]
        public void MasterAdministersUsersWhoThenSignIn()
        {
            var administration = new UsersManager();
            administration.Reset("master password");
            administration.CreateNewUser("operator", "operator password");
            administration.CreateNewUser("removed", "removed password");
            administration.UpdateUser("operator", "technician", "technician password");
            administration.DeleteUser("removed");

            var signIn = new UsersManager();
            signIn.LoadUsers();
            Assert.Equal(new[] { "technician" }, signIn.GetAllUserName());
            signIn.AuthentifyUser("technician", "technician password");
            Assert.Throws<AuthenticationException>(() => signIn.AuthentifyUser("technician", "operator password"));
            Assert.Throws<ArgumentException>(() => signIn.AuthentifyUser("operator", "operator password"));
            Assert.Throws<ArgumentException>(() => signIn.AuthentifyUser("MASTER USER", "master password"));

            Assert.Throws<AuthenticationException>(() => signIn.AuthentifyMasterUser("technician password"));
            Assert.False(signIn.MasterUserAuthentified);
            signIn.AuthentifyMasterUser("master password");
            Assert.True(signIn.MasterUserAuthentified);
        }

        [Fact]
        public void CallsBeforeLoadingOrWithoutTheMasterAreRefused()
        {
            new UsersManager().Reset("master password");
            var manager = new UsersManager();

            Assert.Throws<InvalidOperationException>(() => manager.AuthentifyUser("technician", "technician password"));
            Assert.Throws<InvalidOperationException>(() => manager.GetAllUserName());
            manager.LoadUsers();
            Assert.Throws<InvalidOperationException>(() => manager.CreateNewUser("technician", "technician password"));
            Assert.Throws<InvalidOperationException>(() => manager.DeleteUser("technician"));
            manager.AuthentifyMasterUser("master password");
            Assert.Throws<ArgumentException>(() => manager.DeleteUser("MASTER USER"));
        }
    }
}
