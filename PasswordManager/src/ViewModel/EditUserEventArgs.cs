/*
 * Carries a user's name and password to and from the edit dialog.
 */
using System;

namespace PasswordManager.ViewModel;

public class EditUserEventArgs : EventArgs
{
  public string UserName { get; set; }

  public string Password { get; set; }

  public bool Canceled { get; set; }
}
