/*
 * Holds the edit dialog's name and passwords, enabling validation only when both pass
 * ValidateHelper and the confirmation matches.
 */
using Galrivan.RWCybleTool.Utils;
using Galrivan.Mcn.Utils.Wpf;
using System.Linq.Expressions;
using Galrivan.Mcn.Utils.Wpf.Commands;
using PasswordManager.Helper;

namespace PasswordManager.ViewModel;

public class EditUserViewModel : NotifyPropertyChangedBase
{
  private string userName;

  public EditUserViewModel()
  {
    ValidateCommand = new UICommand(Validate, CanValidate);
    CancelCommand = new UICommand(Cancel);
  }


  public string UserName
  {
    get => userName;
    set
    {
      userName = value;
      // Notified because SetUser assigns the name from code, so the bound view can refresh.
      OnPropertyChanged(() => UserName);
    }
  }


  public string Password
  {
    get;
    set;
  }


  public string ConfirmPassword
  {
    get;
    set;
  }


  public UICommand ValidateCommand
  {
    get;
    set;
  }


  public UICommand CancelCommand
  {
    get;
    set;
  }


  private bool CanValidate(object o)
  {
    // Example: name "anna" with "secret12" typed twice passes; confirmation "secret13" or name
    // "ann" keeps it disabled.
    return ValidateHelper.UserNameValidate(userName) && ValidateHelper.PasswordValidate(Password) && Password == ConfirmPassword;
  }


  private void Validate(object o)
  {
  }


  private void Cancel(object o)
  {
  }
}
