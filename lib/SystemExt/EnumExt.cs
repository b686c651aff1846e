using System;
using System.Collections.Generic;
using System.Linq;

namespace SystemExt
{
    /// <summary>
    /// Расширения перечислений.
    /// </summary>
    public static class EnumExt
    {
        /// <summary>
        /// Значения перечисления: число -> имя.
        /// </summary>
        public static Dictionary<int, string> ToDictionary<TEnum>() where TEnum : struct
        {
            return Enum.GetValues(typeof(TEnum)).Cast<object>().ToDictionary(Convert.ToInt32, v => v.ToString());
        }
    }
}
