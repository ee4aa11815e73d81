/*
 * Starts the application by configuring a Ninject kernel and then resolving and showing the main
 * window from it; the kernel field stays null until ConfigureContainer runs.
 */
using System;
using System.Windows;
using PasswordManager.ViewModel;
using Ninject;
using Ninject.Modules;
using Galrivan.RWCybleTool.Utils.UserAuthentification;

namespace PasswordManager;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App
{
  private IKernel? container;

  protected override void OnStartup(StartupEventArgs e)
  {
    base.OnStartup(e);
    ConfigureContainer();
    Current.MainWindow = container.Get<MainWindow>();
    Current.MainWindow.Show();
  }


  private void ConfigureContainer()
  {
    container = new StandardKernel(Array.Empty<INinjectModule>());
    // Singleton scope gives every view model one shared manager, and so one shared authentication
    // state.
    container.Bind<IUsersAdministrationManager>().To<UsersManager>().InSingletonScope();
  }

}
