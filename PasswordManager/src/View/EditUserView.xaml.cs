/*
 * Edit dialog that fills a caller-supplied EditUserEventArgs: SetUser must be called before
 * showing, and only the Ok button writes the name and password back and clears the cancel flag.
 */
using System.Windows;
using System.Windows.Input;
using PasswordManager.ViewModel;

namespace PasswordManager.View;

/// <summary>
/// Interaction logic for EditUserView.xaml
/// </summary>
public partial class EditUserView
{
  private EditUserViewModel dataContext;
  private EditUserEventArgs? editUserEventArgs;
  
  public EditUserView(EditUserViewModel context)
  {
    dataContext = context;
    DataContext = context;
    InitializeComponent();
    Password.PasswordChanged += (sender, args) => dataContext.Password = Password.Password;
    PasswordConfirm.PasswordChanged += (sender, args) => dataContext.ConfirmPassword = PasswordConfirm.Password;
  }

  public void SetUser(EditUserEventArgs args)
  {
    editUserEventArgs = args;
    dataContext.UserName = args.UserName;
    // Preset to canceled so closing by Cancel or the window frame reports no change.
    editUserEventArgs.Canceled = true;
  }

  private void UserNameOnKeyDown(object sender, KeyEventArgs e)
  {
    if (e.Key == Key.Return)
    {
      Keyboard.Focus(Password);
    }
  }

  private void OkButtonClick(object sender, RoutedEventArgs e)
  {
    // Reads the view model's values, which the password boxes push on every change.
    editUserEventArgs.UserName = dataContext.UserName;
    editUserEventArgs.Password = dataContext.Password;
    editUserEventArgs.Canceled = false;
    Close();
  }

  private void CancelButtonClick(object sender, RoutedEventArgs e)
  {
    Close();
  }
}
