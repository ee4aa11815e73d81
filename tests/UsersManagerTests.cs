/*
 * Exercises UsersManager against Users.dat in the shared folder, which is removed for each test
 * and restored afterwards. Each test first resets the file with a master password through a
 * throwaway manager. One test creates a user as the master and signs that user in through the
 * Desktop's authentication view model. The other checks which calls throw before loading or before
 * master sign-in.
 */
using System;
using System.IO;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.UserAuthentification;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// The sign-in and the rules of the program's users file, Users.dat in the shared settings folder
    /// (its administration goes through PasswordManagerTests).
    /// </summary>
    public class UsersManagerTests : IDisposable
    {
        private readonly SharedFolderFile usersFile = new SharedFolderFile("Users.dat");

        public void Dispose()
        {
            usersFile.Dispose();
        }

        [Fact]
        public void DesktopSignsInAUserOfTheFileWithTwoTries()
        {
            // The file is created here; the later managers each load it on their own.
            new UsersManager().Reset("master password");
            var administration = new UsersManager();
            administration.LoadUsers();
            administration.AuthentifyMasterUser("master password");
            administration.CreateNewUser("operator", "operator password");

            // As App.CheckUserAuthorisation does, once per try.
            var signIn = new UsersManager();
            signIn.LoadUsers();
            var view = new Desktop.ViewModel.UserAuthentificationViewModel(signIn) { UserName = "operator" };
            var failed = 0;
            view.UserAuthentificationFailed += (sender, args) => failed++;
            // The command cannot run while the password is still empty.
            Assert.False(view.ValidateCommand.CanExecute(null));
            view.Password = "wrong password";
            view.ValidateCommand.Execute(null);
            Assert.Equal(1, failed);
            Assert.False(view.IsAuthentified);

            view.Password = "operator password";
            view.ValidateCommand.Execute(null);
            Assert.True(view.IsAuthentified);
            // A successful try raises no failure event, so the count stays at 1.
            Assert.Equal(1, failed);
        }

        [Fact]
        public void CallsBeforeLoadingOrWithoutTheMasterAreRefused()
        {
            new UsersManager().Reset("master password");
            var manager = new UsersManager();

            // Before LoadUsers, both sign-in and listing throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => manager.AuthentifyUser("technician", "technician password"));
            Assert.Throws<InvalidOperationException>(() => manager.GetAllUserName());
            manager.LoadUsers();
            Assert.Throws<InvalidOperationException>(() => manager.CreateNewUser("technician", "technician password"));
            Assert.Throws<InvalidOperationException>(() => manager.DeleteUser("technician"));
            manager.AuthentifyMasterUser("master password");
            // Once the master is signed in, deleting "MASTER USER" throws ArgumentException rather
            // than InvalidOperationException.
            Assert.Throws<ArgumentException>(() => manager.DeleteUser("MASTER USER"));
        }
    }
}
