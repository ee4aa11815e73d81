/*
 * Hosts the main view model and turns its events into modal dialogs resolved from the Ninject
 * kernel: reset, master authentication, user editing and error messages. Handlers are attached in
 * the constructor, and the view model's start logic runs on Loaded, so dialogs open only once the
 * window exists. Every dialog is a fresh container instance shown with ShowDialog, which blocks
 * until closed, so the view model reads the outcome as soon as the event returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PasswordManager.ViewModel;
using Ninject;
using PasswordManager.View;

namespace PasswordManager;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow
{
  private readonly MainViewModel mainViewModel;
  private readonly IKernel container;
    
    public MainWindow(MainViewModel context, IKernel container)
  {
    this.container = container;
    DataContext = context;
    mainViewModel = context;
    mainViewModel.ShowResetAllUsersView += ShowResetAllUsersView;
    mainViewModel.ShowAuthentifyMasterUserView += ShowAuthentifyMasterUserView;
    mainViewModel.ShowCreateOrUpdateUserView += ShowCreateOrUpdateUserView;
    mainViewModel.CreateOrUpdateUserError += CreateOrUpdateUserError;
    Loaded += MainWindow_Loaded;
    InitializeComponent();
  }

  private void CreateOrUpdateUserError(object? sender, EventArgs e)
  {
    ShowMessage(PasswordManager.Resources.ResxStrings.CreateOrUpdateUserError);
  }

  private void ShowMessage(string message)
  {
    MessageView view = container.Get<MessageView>();
    view.MessageText.Text = message;
    view.ShowDialog();
  }

  private void MainWindow_Loaded(object sender, RoutedEventArgs e)
  {
    mainViewModel.OnStart();
  }


  private void ShowResetAllUsersView(object? sender, EventArgs e)
  {
    container.Get<ResetAllView>().ShowDialog();
  }


  private void ShowAuthentifyMasterUserView(object? sender, EventArgs eventArgs)
  {
    const int authentificationAttempts = 2;

    // Two attempts; a false or null dialog result, including closing the dialog, counts as a
    // failure and shows the bad-password message before retrying.
    for (var i = authentificationAttempts; i > 0; i--)
    {
      AuthentifyMasterUserView authentifyMasterUserView = container.Get<AuthentifyMasterUserView>();
      if (true == authentifyMasterUserView.ShowDialog())
      {
        return;
      }
      ShowMessage(PasswordManager.Resources.ResxStrings.BadMasterPassword);
      authentifyMasterUserView.Password.Password = string.Empty;
    }

    // Both attempts failed, so the main window closes.
    ExitApplication();
  }


  private void ShowCreateOrUpdateUserView(object? sender, EditUserEventArgs e)
  {
    EditUserView view = container.Get<EditUserView>();
    view.SetUser(e);
    view.ShowDialog();
  }


  private void ExitApplication()
  {
    Close();
  }
}
