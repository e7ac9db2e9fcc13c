/*
 * Returns an enum value's Description attribute text by reflecting on its field, and falls back to
 * the member name when no Description is present; the other files compare stored strings against
 * these descriptions.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;

namespace PredictionSystems
{
    public static class EnumHelper
    {
        public static string GetEnumDescription<T>(T value) where T : Enum
        {
            var fieldInfo = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}
