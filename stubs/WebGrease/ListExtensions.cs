// Stand-in for WebGrease (not served here): the ForEach extension of WebGrease.Css.Extensions, the only member the code calls.
using System;
using System.Collections.Generic;

namespace WebGrease.Css.Extensions
{
    /// <summary>
    /// Extensions over sequences.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Calls the action for each element of the sequence, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
