/*
 * Reads the non-public static UserDefaultCulture property of CultureInfo through reflection and
 * returns it as the user's default culture.
 */
using System.Globalization;
using System.Reflection;

namespace Galrivan.RWCybleTool.Utils.Helpers
{
    public static class UserDefaultCultureHelper
    {
        public static CultureInfo GetUserDefaultCulture()
        {
            // IgnoreCase lets the name match in any casing, and the null target works because the
            // property is static.
            return (CultureInfo)typeof(CultureInfo)
                .GetProperty("UserDefaultCulture", BindingFlags.NonPublic | BindingFlags.IgnoreCase | BindingFlags.Static)
                .GetValue(null, null);
        }
    }
}
