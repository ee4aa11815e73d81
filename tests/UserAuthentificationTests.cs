/*
 * Writes and reads user files through AuthentificationOnDpApiFile in a per-test temp folder, using
 * CurrentUser scope and one fixed entropy. Separate writer and reader instances show that users
 * survive the file and that identification needs the user's own password. A plain, unprotected
 * file is refused on load.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography;
using Galrivan.Mcn.Utils.UserAuthentification;
using Galrivan.Mcn.Utils.UserAuthentification.User;
using Galrivan.Mcn.Utils.UserAuthentification.Utils;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// Users file protected by DPAPI (Galrivan.Mcn.Utils.UserAuthentification)
    /// </summary>
    public class UserAuthentificationTests : IDisposable
    {
        /// <summary>
        /// Writer and reader must pass the same entropy, because DPAPI refuses to unprotect data
        /// with different entropy.
        /// </summary>
        private static readonly byte[] Entropy = { 1, 2, 3, 4, 5 };
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public UserAuthentificationTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private IAuthentifiedUsersManager<UserIdentity> Open(string file)
        {
            // CurrentUser scope means only the same Windows account can read the file back.
            return AuthentificationOnDpApiFile.Create<UserIdentity>(Path.Combine(folder, file), DataProtectionScope.CurrentUser, Entropy);
        }

        [Fact]
        public void UsersSavedToFileAreIdentifiedByTheirPasswordOnly()
        {
            var writer = Open("Users.dat");
            writer.CreateUser("master", "masterPassword");
            writer.CreateUser("operator", "operatorPassword");
            writer.SaveUsersToStore();

            var reader = Open("Users.dat");
            reader.LoadUsersFromStore();

            Assert.Equal(new[] { "master", "operator" }, reader.GetAllUsers().Select(u => u.Name));
            Assert.Equal("operator", reader.IdentifyUser("operator", "operatorPassword").Name);
            // A known name with the wrong password throws AuthenticationException; an unknown name
            // throws ArgumentException instead.
            Assert.Throws<AuthenticationException>(() => reader.IdentifyUser("operator", "masterPassword"));
            Assert.Throws<ArgumentException>(() => reader.IdentifyUser("nobody", "operatorPassword"));
        }

        [Fact]
        public void AFileThatIsNotProtectedIsRefused()
        {
            File.WriteAllText(Path.Combine(folder, "Plain.dat"), "<UsersCollectionOfUserIdentity />");

            Assert.Throws<DataStoreAccessException>(() => Open("Plain.dat").LoadUsersFromStore());
        }
    }
}
