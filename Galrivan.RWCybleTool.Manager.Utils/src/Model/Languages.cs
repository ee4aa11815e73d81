/*
 * Three languages numbered from zero; the locale-code members are aliases with those values.
 */
namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    public enum Languages
    {
        LanguageFrench = 0, LanguageEnglish, LanguageGerman,
        fr_FR = LanguageFrench, en_US = LanguageEnglish, de_DE = LanguageGerman
    }
}
