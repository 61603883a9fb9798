/*
 * Turns an enum value into display text taken from the DisplayAttribute on its member. The value's
 * ToString result names the member, and the first DisplayAttribute found supplies Name or
 * Description. When that attribute sets ResourceType, the text is instead read from a public
 * static string property of that type, named by the attribute's key.
 */
using System;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace Calculator.Common.Enums.Extensions
{
    public static class EnumHelper
    {
        /// <summary>
        /// Looks for a public, static, parameterless string property named by resourceKey. If there
        /// is none, or it has no getter, the key itself is returned, so literal text in the
        /// attribute still shows as written.
        /// </summary>
        private static string LookupResource(IReflect resourceManagerProvider, string resourceKey)
        {
            var resourceKeyProperty = resourceKey is null ? null : resourceManagerProvider.GetProperty(resourceKey, BindingFlags.Static | BindingFlags.Public, null, typeof(string), Type.EmptyTypes, null);
            if (resourceKeyProperty == null)
            {
                return resourceKey;
            }
            return resourceKeyProperty.GetMethod != null ? (string)resourceKeyProperty.GetMethod.Invoke(null, null) : resourceKey;
        }
        public static string GetNameAttribute(this object current)
        {
            return GetDisplayValue(current, "Name");
        }

        public static string GetDescriptionAttribute(this object current)
        {
            return GetDisplayValue(current, "Description");
        }

        private static string GetDisplayValue(object current, string parameterName)
        {
            if (current == null)
            {
                return string.Empty;
            }
            var displayStringResource = current.ToString() ?? string.Empty;
            var members = current.GetType().GetMember(displayStringResource);
            // When no member has that name, for example a combined flags value printed as "A, B",
            // the ToString text is returned unchanged.
            if (members.Length == 0)
            {
                return displayStringResource;
            }
            foreach (var attribute in members[0].GetCustomAttributes(typeof(DisplayAttribute), false))
            {
                if (attribute is DisplayAttribute displayAttribute)
                {
                    switch (parameterName)
                    {
                        case "Name":
                            // An attribute that leaves Name or Description unset yields null here,
                            // both directly and through LookupResource.
                            return displayAttribute.ResourceType != null ? LookupResource(displayAttribute.ResourceType, displayAttribute.Name) : displayAttribute.Name;
                        case "Description":
                            return displayAttribute.ResourceType != null ? LookupResource(displayAttribute.ResourceType, displayAttribute.Description) : displayAttribute.Description;
                    }
                    return string.Empty;
                }
            }
            return displayStringResource;
        }
    }
}
