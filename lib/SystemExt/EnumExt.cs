using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SystemExt
{
    /// <summary>
    /// Расширения перечислений.
    /// </summary>
    public static class EnumExt
    {
        /// <summary>
        /// Значения перечисления: число -> имя; у значения с несколькими именами - первое объявленное.
        /// </summary>
        public static Dictionary<int, string> ToDictionary<TEnum>() where TEnum : struct
        {
            return typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static)
                .GroupBy(f => Convert.ToInt32(f.GetValue(null)))
                .ToDictionary(g => g.Key, g => g.First().Name);
        }
    }
}
