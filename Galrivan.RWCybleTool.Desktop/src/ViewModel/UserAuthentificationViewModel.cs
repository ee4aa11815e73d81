/*
 * Backs a sign-in dialog: Validate passes the typed user name and password to the injected users
 * manager and treats any exception as a failed sign-in. Success sets IsAuthentified and raises
 * UserAuthentified; failure raises UserAuthentificationFailed and leaves IsAuthentified unchanged.
 */
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.UserAuthentification;
using System;

namespace Galrivan.RWCybleTool.Desktop.ViewModel
{
    public class UserAuthentificationViewModel : NotifyPropertyChangedBase
    {
        private readonly IUsersManager userManager;

        public UserAuthentificationViewModel(IUsersManager userManager)
        {
            this.userManager = userManager;
            ValidateCommand = new UICommand(Validate, CanValidate);
            CancelCommand = new UICommand(Cancel);
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public UICommand ValidateCommand { get; set; }

        public UICommand CancelCommand { get; set; }

        public bool IsAuthentified { get; set; }

        public event EventHandler<EventArgs> UserAuthentified;
        public event EventHandler<EventArgs> UserAuthentificationFailed;

        private bool CanValidate(object o)
        {
            // Only the password is checked; an empty user name still lets the command run.
            return !string.IsNullOrWhiteSpace(Password);
        }

        private void Validate(object o)
        {
            try
            {
                // Authentication counts as successful when AuthentifyUser returns without
                // throwing; it returns no value to test.
                userManager.AuthentifyUser(UserName,Password);
                IsAuthentified = true;
                OnEventArgsEmpty(UserAuthentified);
            }
            catch
            {
                OnEventArgsEmpty(UserAuthentificationFailed);
            }
        }

        private void Cancel(object o)
        {
        }
    }
}
