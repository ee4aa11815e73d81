using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Manager.Utils.Resources;

namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    /// <summary>
    /// Texts of the user modes and languages, and the language of a text.
    /// </summary>
    public static class EnumDescriptor
    {
        private static readonly Dictionary<Languages, string> languages = new Dictionary<Languages, string>
        {
            { Languages.LanguageFrench, "Français" },
            { Languages.LanguageEnglish, "English" },
            { Languages.LanguageGerman, "Deutsch" }
        };

        public static string Description(this UserModes key)
        {
            return ResxStrings.ResourceManager.GetString("UserMode" + key, ResxStrings.Culture) ?? key.ToString();
        }

        public static string Description(this Languages key)
        {
            return languages[key];
        }

        /// <summary>
        /// The language of the text; obj when no language has it.
        /// </summary>
        public static Languages Parser(this Languages obj, string value)
        {
            return languages.Where(arg => arg.Value == value).Select(arg => arg.Key).DefaultIfEmpty(obj).First();
        }
    }
}
