using System;
using System.Globalization;

namespace SystemExt
{
    /// <summary>
    /// Расширения строк.
    /// </summary>
    public static class StringExt
    {
        /// <summary>
        /// Значение перечисления по его имени.
        /// </summary>
        public static T Parse<T>(this string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Число из строки (разделитель точка или запятая); null, если строка пуста или не число.
        /// </summary>
        public static decimal? ToNullableDecimal(this string value)
        {
            decimal result;
            return decimal.TryParse((value ?? "").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out result)
                ? result
                : (decimal?)null;
        }

        /// <summary>
        /// Пустой JSON-массив: null, пустая строка или "[]".
        /// </summary>
        public static bool IsEmptyJsonArray(this string json)
        {
            var text = (json ?? "").Trim();
            return text.Length == 0 || text.Replace(" ", "") == "[]";
        }
    }
}
