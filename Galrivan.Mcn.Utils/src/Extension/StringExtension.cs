using System.Linq;

namespace Galrivan.Mcn.Utils.Extension
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// Number of decimal digits in the text.
        /// </summary>
        public static int GetNumberOfDigits(this string text)
        {
            return text.Count(char.IsDigit);
        }
    }
}
