/*
 * Checks user-entered credentials: both methods reject null or whitespace-only text, text shorter
 * than a minimum length, and text containing a space character, so "pass word1" fails despite its
 * length of 10.
 */
using System.Linq;

namespace PasswordManager.Helper;

internal static class ValidateHelper
{
  public static bool PasswordValidate(string password)
  {
    if (string.IsNullOrWhiteSpace(password))
      return false;
    
    const int passwordMinimumLength = 8;
    if (password.Length < passwordMinimumLength)
      return false;

    // Only the ' ' character counts, so a tab inside an otherwise valid value passes.
    bool hasInvalidCharacter = password
                               .Where(arg => arg == ' ')
                               .Any();

    return !hasInvalidCharacter;
  }
  
  public static bool UserNameValidate(string userName)
  {
    if (string.IsNullOrWhiteSpace(userName))
      return false;
    
    const int userNameMinimumLength = 4;
    if (userName.Length < userNameMinimumLength)
      return false;

    bool hasInvalidCharacter = userName
                               .Where(arg => arg == ' ')
                               .Any();

    return !hasInvalidCharacter;
  }
}
