/*
 * Reflection helpers that map enum values to and from their [Description] text or member names.
 * GetEnumDescription and GetValueFromDescription both use the rule "a member's Description if it
 * has one, otherwise its name", so converting one way and back returns the same member.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;

namespace Utilities
{
    public static class EnumHelper
    {
        public static string GetEnumDescription<T>(this T value) where T : Enum
        {
            // This looks up the field whose name matches the value's ToString, which only works
            // for values that are named members.
            DescriptionAttribute[]? attributes = (DescriptionAttribute[]?)value.GetType().GetField(value.ToString())!.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes?.Length > 0)
            {
                return attributes[0].Description;
            }

            return value.ToString()!;
        }

        public static T GetEnumStringEnumType<T>(string value) where T : struct, IConvertible
        {
            T result = default(T);
            bool isSuccessful = false;

            // On a failed parse the result is default(T), the zero value, which is
            // indistinguishable from a real member that equals 0. Numeric strings such as "3" also
            // parse.
            isSuccessful = Enum.TryParse<T>(value, out result);
            return result;
        }

        public static T GetValueFromDescription<T>(this string description) where T : Enum
        {
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                // A member with a Description matches only on that text and never on its own name.
                // A member without one matches on its name, and the comparison is case-sensitive.
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
                else
                {
                    if (field.Name == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
            }
            // When nothing matches, default(T) is returned instead of throwing.
            return default(T);
        }
    }
}
