/*
 * Checks the master password against the shared user manager and reports the outcome through two
 * events the authentication dialog listens to.
 */
using System;
using System.Security.Authentication;
using Galrivan.RWCybleTool.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Utils.UserAuthentification;
using PasswordManager.Helper;

namespace PasswordManager.ViewModel;

public class AuthentifyMasterUserViewModel : NotifyPropertyChangedBase
{
  private readonly IUsersAdministrationManager userManager;

  public AuthentifyMasterUserViewModel(IUsersAdministrationManager userManager)
  {
    this.userManager = userManager;
    ValidateCommand = new UICommand(Validate, CanValidate);
  }


  public string Password { get; set; }


  public UICommand ValidateCommand { get; set; }


  private bool CanValidate(object o)
  {
    // Keeps the command disabled until the password passes ValidateHelper: at least 8 characters
    // and no space.
    return ValidateHelper.PasswordValidate(Password);
  }


  private void Validate(object o)
  {
    // Only AuthenticationException counts as a failed attempt; any other exception from the
    // manager propagates.
    try
    {
      userManager.AuthentifyMasterUser(Password);
      OnEventArgsEmpty(MasterUserAuthentified);
    }
    catch (AuthenticationException)
    {
      OnEventArgsEmpty(MasterUserAuthentificationFailed);
    }
  }


  public event EventHandler<EventArgs>? MasterUserAuthentified;
  public event EventHandler<EventArgs>? MasterUserAuthentificationFailed;
}
