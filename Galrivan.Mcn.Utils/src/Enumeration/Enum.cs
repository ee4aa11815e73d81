using System;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Galrivan.Mcn.Utils.Enumeration
{
    /// <summary>
    /// Text of the values of an enum described with <see cref="EnumInformationAttribute"/>.
    /// </summary>
    public static class Enum<T>
    {
        /// <summary>
        /// Text of the value: the resource its attribute names, read from the ResxStrings
        /// resources of the enum's assembly when they hold it, else the key; without the
        /// attribute, the value's name.
        /// </summary>
        public static string Description(T value)
        {
            var name = value.ToString();
            var field = typeof(T).GetField(name);
            var information = field == null ? null : field.GetCustomAttribute<EnumInformationAttribute>();
            if (information == null)
            {
                return name;
            }

            var assembly = typeof(T).Assembly;
            var resources = assembly.GetManifestResourceNames()
                .Where(resource => resource.EndsWith(".ResxStrings.resources"))
                .Select(resource => new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly));
            return resources.Select(manager => manager.GetString(information.ResourceKey))
                       .FirstOrDefault(text => text != null) ?? information.ResourceKey;
        }

        /// <summary>
        /// Value whose description or name is the given text.
        /// </summary>
        public static T Parse(string text)
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (Description(value) == text)
                {
                    return value;
                }
            }

            return (T)Enum.Parse(typeof(T), text);
        }
    }
}
