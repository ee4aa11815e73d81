/*
 * Dialog for resetting all users: it pushes both password boxes into the view model, closes with a
 * true DialogResult once the view model reports the reset, and moves focus to the confirmation box
 * when Enter is pressed in the first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PasswordManager.ViewModel;

namespace PasswordManager.View;

/// <summary>
/// Interaction logic for ResetAllView.xaml
/// </summary>
public partial class ResetAllView
{
  public ResetAllView(ResetAllViewModel context)
  {
    DataContext = context;
    context.AllUsersResetted += AllUsersResetted;
    InitializeComponent();
    Password.PasswordChanged += (sender, args) => context.Password = Password.Password;
    PasswordConfirm.PasswordChanged += (sender, args) => context.ConfirmPassword = PasswordConfirm.Password;
  }

  private void AllUsersResetted(object? sender, EventArgs e)
  {
    DialogResult = true;
    Close();
  }

  private void Password_OnKeyDown(object sender, KeyEventArgs e)
  {
    if(e.Key != Key.Return)
      return;

    Keyboard.Focus(PasswordConfirm);
  }
}
