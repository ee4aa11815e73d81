/*
 * Resets all users with a new password through the shared manager, then raises AllUsersResetted so
 * the dialog closes.
 */
using System;
using Galrivan.RWCybleTool.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Utils.UserAuthentification;

namespace PasswordManager.ViewModel;

public class ResetAllViewModel : NotifyPropertyChangedBase
{
  private readonly IUsersAdministrationManager userManager;

  public ResetAllViewModel(IUsersAdministrationManager userManager)
  {
    this.userManager = userManager;
    ValidateCommand = new UICommand(Validate, CanValidate);
  }
  
  public string Password { get; set; }


  public string ConfirmPassword { get; set; }


  public UICommand ValidateCommand { get; set; }

  private bool CanValidate(object o)
  {
    // Unlike ValidateHelper this has no length or space rule: "a b" typed twice enables the
    // command.
    return !string.IsNullOrWhiteSpace(Password) && Password == ConfirmPassword;
  }

  private void Validate(object o)
  {
    userManager.Reset(Password);
    OnEventArgsEmpty(AllUsersResetted);
  }

  public event EventHandler<EventArgs>? AllUsersResetted;
}
