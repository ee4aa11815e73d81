/*
 * Drives the user list: at start it loads users through the shared manager, asking for a reset if
 * loading throws and requesting master authentication when the manager reports users loaded, then
 * offers create, modify and delete commands enabled only after authentication. Dialog requests go
 * out as events that the window handles synchronously, so each command continues right after the
 * dialog closes and reads the edited EditUserEventArgs. An ArgumentException from the manager
 * raises CreateOrUpdateUserError.
 */
using System;
using System.Linq;
using Galrivan.RWCybleTool.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Utils.UserAuthentification;

namespace PasswordManager.ViewModel;

public class MainViewModel : NotifyPropertyChangedBase
{
  private readonly IUsersAdministrationManager userManager;

  public MainViewModel(IUsersAdministrationManager userManager)
  {
    this.userManager = userManager;

    CreateUserCommand = new UICommand(CreateUser, CanCreateUser);
    ModifyUserCommand = new UICommand(ModifyUser, CanModifyUser);
    DeleteUserCommand = new UICommand(DeleteUser, CanDeleteUser);
    Users = new ViewElement<string>();
  }

  public ViewElement<string> Users { get; set; }
  public event EventHandler<EventArgs>?       ShowResetAllUsersView;
  public event EventHandler<EventArgs>? ShowAuthentifyMasterUserView;
  public event EventHandler<EditUserEventArgs>? ShowCreateOrUpdateUserView;
  public event EventHandler<EventArgs>? CreateOrUpdateUserError;
  public UICommand CreateUserCommand { get; set; }
  public UICommand ModifyUserCommand { get; set; }
  public UICommand DeleteUserCommand { get; set; }


  public void OnStart()
  {
    // LoadUsers returns the negation of UsersLoaded, so this branch runs when the manager reports
    // users loaded.
    if (!LoadUsers())
    {
      OnEventArgsEmpty(ShowAuthentifyMasterUserView);
      RefreshUsersList();
    }
  }


  private bool LoadUsers()
  {
    try
    {
      userManager.LoadUsers();
    }
    catch
    {
      // Any exception opens the reset dialog, which completes before UsersLoaded is read.
      OnEventArgsEmpty(ShowResetAllUsersView);
    }

    return !userManager.UsersLoaded;
  }

  private void RefreshUsersList()
  {
    Users.ValueList = userManager.GetAllUserName()
                                 .OrderBy(x => x);
  }


  private bool CanCreateUser(object o)
  {
    return userManager.MasterUserAuthentified;
  }


  private void CreateUser(object o)
  {
    var editUserEventArgs = new EditUserEventArgs();
    OnShowCreateOrUpdateUserView(editUserEventArgs);
    if (editUserEventArgs.Canceled)
    {
      return;
    }
    
    try
    {
      userManager.CreateNewUser(editUserEventArgs.UserName , editUserEventArgs.Password);
    }
    catch (ArgumentException)
    {
      OnEventArgsEmpty(CreateOrUpdateUserError);
    }

    // Runs even after an error, so the list reflects the manager's current state.
    RefreshUsersList();
  }


  private void OnShowCreateOrUpdateUserView(EditUserEventArgs args)
  {
    ShowCreateOrUpdateUserView?.Invoke(this, args);
  }


  private bool CanModifyUser(object o)
  {
    return CanModifyDeleteUser();
  }


  private bool CanModifyDeleteUser()
  {
    return userManager.MasterUserAuthentified && Users.Value != null;
  }


  private void ModifyUser(object o)
  {
    // Captured before the dialog because the edit may change the name, and UpdateUser receives
    // both the old and the new name.
    var userName = Users.Value!;
    var editUserEventArgs = new EditUserEventArgs
    {
      UserName = userName,
    };
    OnShowCreateOrUpdateUserView(editUserEventArgs);
    if (editUserEventArgs.Canceled)
    {
      return;
    }

    try
    {
      userManager.UpdateUser(userName, editUserEventArgs.UserName , editUserEventArgs.Password);
    }
    catch (ArgumentException)
    {
      OnEventArgsEmpty(CreateOrUpdateUserError);
    }

    RefreshUsersList();
  }


  private bool CanDeleteUser(object o)
  {
    return CanModifyDeleteUser();
  }


  private void DeleteUser(object o)
  {
    userManager.DeleteUser(Users.Value!);
    RefreshUsersList();
  }
}
