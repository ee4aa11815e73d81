/*
 * Drives PasswordManager's MainViewModel over one UsersManager, with event handlers standing in
 * for its views. The reset handler sets "masterPassword", the master sign-in handler signs in with
 * it, and the create-or-update handler fills an EditUserViewModel through the editUser delegate
 * that Edit sets, then hands the name and password back. The test creates, modifies and deletes
 * users, and checks the list and the file through fresh UsersManager instances. Users.dat in the
 * shared folder is removed for each test and restored afterwards.
 */
using System;
using System.IO;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.UserAuthentification;
using PasswordManager.ViewModel;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// PasswordManager's view models joined as MainWindow joins them, the views played
    /// by the test.
    /// </summary>
    public class PasswordManagerTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in textual order, so Users.dat is removed before the UsersManager
        /// below exists; xUnit builds a new instance for each test, so every test starts without
        /// the file.
        /// </summary>
        private readonly SharedFolderFile usersFile = new SharedFolderFile("Users.dat");
        private readonly UsersManager usersManager = new UsersManager();
        private readonly MainViewModel main;
        /// <summary>
        /// This stays null until Edit is called, so Edit must come before each command that raises
        /// ShowCreateOrUpdateUserView.
        /// </summary>
        private Func<EditUserViewModel, bool> editUser;
        /// <summary>
        /// Counts CreateOrUpdateUserError events; the test expects it to rise by one for each
        /// refused name.
        /// </summary>
        private int errors;

        public PasswordManagerTests()
        {
            main = new MainViewModel(usersManager);
            main.ShowResetAllUsersView += (sender, args) =>
            {
                var reset = new ResetAllViewModel(usersManager) { Password = "masterPassword", ConfirmPassword = "masterPassword" };
                reset.ValidateCommand.Execute(null);
            };
            main.ShowAuthentifyMasterUserView += (sender, args) => SignInMaster(usersManager, "masterPassword");
            main.ShowCreateOrUpdateUserView += (sender, args) =>
            {
                var edit = new EditUserViewModel { UserName = args.UserName };
                // The edit is canceled when the delegate declines or the edited values fail
                // validation, for example a two-letter name such as "op".
                args.Canceled = !editUser(edit) || !edit.ValidateCommand.CanExecute(null);
                // Name and password are copied back even on cancel, so MainViewModel sees what the
                // view held.
                args.UserName = edit.UserName;
                args.Password = edit.Password;
            };
            main.CreateOrUpdateUserError += (sender, args) => errors++;
        }

        public void Dispose()
        {
            usersFile.Dispose();
        }

        /// <summary>
        /// Returns true unless MasterUserAuthentificationFailed fires. The flag is read right after
        /// Execute, so only a failure raised during Execute counts.
        /// </summary>
        private static bool SignInMaster(IUsersAdministrationManager manager, string password)
        {
            var signIn = new AuthentifyMasterUserViewModel(manager) { Password = password };
            var refused = false;
            signIn.MasterUserAuthentificationFailed += (s, e) => refused = true;
            signIn.ValidateCommand.Execute(null);
            return !refused;
        }

        private void Edit(string name, string password, string confirmation)
        {
            // Only sets the delegate; the values are applied when a create or modify command
            // raises the edit view.
            editUser = edit =>
            {
                edit.UserName = name;
                edit.Password = password;
                edit.ConfirmPassword = confirmation;
                return true;
            };
        }

        [Fact]
        public void MasterCreatesModifiesAndDeletesUsers()
        {
            // With Users.dat gone, OnStart must leave a file whose master password is
            // "masterPassword": a separate UsersManager loaded from it refuses a wrong password
            // and accepts that one.
            main.OnStart();
            var otherStart = new UsersManager();
            otherStart.LoadUsers();
            Assert.False(SignInMaster(otherStart, "wrongPassword"));
            Assert.False(otherStart.MasterUserAuthentified);
            Assert.True(SignInMaster(otherStart, "masterPassword"));

            Edit("operator", "operatorPassword", "operatorPassword");
            main.CreateUserCommand.Execute(null);
            Edit("removed", "removedPassword", "removedPassword");
            main.CreateUserCommand.Execute(null);
            Assert.Equal(new[] { "operator", "removed" }, main.Users.ValueList);

            // Modify and delete act on the user selected through Users.Value.
            main.Users.Value = "operator";
            Edit("technician", "technicianPassword", "technicianPassword");
            main.ModifyUserCommand.Execute(null);
            main.Users.Value = "removed";
            main.DeleteUserCommand.Execute(null);

            Assert.Equal(new[] { "technician" }, main.Users.ValueList);
            var signIn = new UsersManager();
            signIn.LoadUsers();
            // There is no assertion; the test passes only if this sign-in against the reloaded
            // file does not throw.
            signIn.AuthentifyUser("technician", "technicianPassword");
            // A name that exists already is reported.
            Edit("technician", "otherPassword", "otherPassword");
            main.CreateUserCommand.Execute(null);
            // "technician" already exists, so the create is refused and the counter goes from 0 to
            // 1.
            Assert.Equal(1, errors);
            // So is a rename to it, and the renamed user stays, in the file too.
            Edit("operator", "operatorPassword", "operatorPassword");
            main.CreateUserCommand.Execute(null);
            main.Users.Value = "operator";
            Edit("technician", "otherPassword", "otherPassword");
            main.ModifyUserCommand.Execute(null);
            Assert.Equal(2, errors);
            // The refused rename leaves "operator" in place; the count of 2 shows that creating
            // "operator" at 99 raised no error.
            Assert.Equal(new[] { "operator", "technician" }, main.Users.ValueList);
            signIn = new UsersManager();
            signIn.LoadUsers();
            signIn.AuthentifyUser("operator", "operatorPassword");
        }

        /// <summary>
        /// Each row breaks one rule: a two-letter name, a name with a space, a five-letter
        /// password, or a confirmation that differs by one letter.
        /// </summary>
        [Theory]
        [InlineData("op", "operatorPassword", "operatorPassword")]
        [InlineData("the operator", "operatorPassword", "operatorPassword")]
        [InlineData("operator", "short", "short")]
        [InlineData("operator", "operatorPassword", "operatorPasswords")]
        public void NamesAndPasswordsBreakingTheRulesAreRefused(string name, string password, string confirmation)
        {
            var edit = new EditUserViewModel { UserName = name, Password = password, ConfirmPassword = confirmation };

            Assert.False(edit.ValidateCommand.CanExecute(null));
        }
    }
}
