using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace LorroTix.Models
{
    public static class EnumHelper
    {
        /// <summary>
        /// The [Description] text of an enumeration member, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>
        /// The members of T in their declared order.
        /// </summary>
        public static IEnumerable<EnumItem> GetItems<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<Enum>().Select(x => new EnumItem
            {
                Name = x.ToString(),
                Description = x.GetDescription(),
                Value = x
            });
        }
    }
}
