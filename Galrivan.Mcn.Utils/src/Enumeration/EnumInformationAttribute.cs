using System;

namespace Galrivan.Mcn.Utils.Enumeration
{
    /// <summary>
    /// Describes an enum value by the key of its text in the resources of the enum's assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumInformationAttribute : Attribute
    {
        /// <param name="resourceKey">Name of the text in the resources</param>
        /// <param name="isVisible">Whether the value is offered to the user</param>
        public EnumInformationAttribute(string resourceKey, bool isVisible)
        {
            ResourceKey = resourceKey;
            IsVisible = isVisible;
        }

        /// <summary>
        /// Name of the text in the resources
        /// </summary>
        public string ResourceKey { get; private set; }

        /// <summary>
        /// Whether the value is offered to the user
        /// </summary>
        public bool IsVisible { get; private set; }
    }
}
