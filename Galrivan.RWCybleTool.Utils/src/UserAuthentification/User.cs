namespace Galrivan.RWCybleTool.Utils.UserAuthentification
{
    using Galrivan.Mcn.Utils.UserAuthentification;

    /// <summary>
    /// Adds the master flag to the shared user identity; the flag is only stored here.
    /// </summary>
    public class User : Galrivan.Mcn.Utils.UserAuthentification.User.UserIdentity
    {
        /// <summary>
        /// to use by VAM code to detect master mode, see user.IsOEM in setup.
        /// </summary>
        public bool IsMaster { get; set; }

        public User()
        {
        }
    }
}
