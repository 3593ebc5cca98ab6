// Stand-in for the maker's shared library UpdateCommon (not shipped with the updater): the extension
// methods the controller calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace UpdateCommon.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value's Description attribute, else its name.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return description == null ? value.ToString() : description.Description;
        }
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
