/*
 * Builds a dictionary from a sequence where a repeated key keeps its first value, instead of
 * throwing as Dictionary.Add alone would.
 */
using System;
using System.Collections.Generic;

namespace SystemExt.Collections.Generic
{
    /// <summary>
    /// Расширения последовательностей.
    /// </summary>
    public static class EnumerableExt
    {
        /// <summary>
        /// Словарь, в котором для повторяющегося ключа остаётся первое значение.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDistinctDictionary<T, TKey, TValue>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<T, TValue> valueSelector)
        {
            var result = new Dictionary<TKey, TValue>();
            foreach (var item in source)
            {
                var key = keySelector(item);
                // Later duplicates are skipped, and valueSelector runs only for each key's first
                // item; for keys a, b, a the result has two entries, and a maps to the first
                // item's value.
                if (!result.ContainsKey(key))
                {
                    result.Add(key, valueSelector(item));
                }
            }
            return result;
        }
    }
}
