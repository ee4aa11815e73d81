/*
 * Dialog that forwards the typed master password to its view model and closes with a true or false
 * DialogResult when the view model reports success or failure; MainWindow reads that result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PasswordManager.ViewModel;

namespace PasswordManager.View;

/// <summary>
/// Interaction logic for AuthentifyMasterUserView.xaml
/// </summary>
public partial class AuthentifyMasterUserView
{
  public AuthentifyMasterUserView(AuthentifyMasterUserViewModel context)
  {
    DataContext = context;
    context.MasterUserAuthentified += OnMasterUserAuthentified;
    context.MasterUserAuthentificationFailed += OnMasterUserAuthentificationFailed;
    InitializeComponent();
    // Subscribed after InitializeComponent because the Password box exists only then.
    Password.PasswordChanged += (sender, args) => context.Password = Password.Password;
  }


  private void OnMasterUserAuthentificationFailed(object? sender, EventArgs eventArgs)
  {
    DialogResult = false;
    Close();
  }


  private void OnMasterUserAuthentified(object? sender, EventArgs eventArgs)
  {
    DialogResult = true;
    Close();
  }
}
