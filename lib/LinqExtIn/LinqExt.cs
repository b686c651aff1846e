using System;
using System.Collections.Generic;
using System.Linq;

namespace LinqExtIn
{
    /// <summary>
    /// Расширения LINQ. Выполняются в памяти.
    /// </summary>
    public static class LinqExt
    {
        /// <summary>
        /// Левое соединение: каждый элемент outer попадает в результат, при отсутствии пары inner передаётся default.
        /// inner читается сразу: запрос к базе в outer читается позже, когда другого открытого чтения нет.
        /// </summary>
        public static IEnumerable<TResult> LeftJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner,
            Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TResult> resultSelector)
        {
            return outer.GroupJoin(inner.ToList(), outerKeySelector, innerKeySelector, (o, items) => new { o, items })
                        .SelectMany(g => g.items.DefaultIfEmpty(), (g, i) => resultSelector(g.o, i));
        }

        /// <summary>
        /// Из каждой группы по ключу - последний элемент по порядку order.
        /// </summary>
        public static IQueryable<T> LastOfGroup<T, TKey, TOrder>(this IQueryable<T> source, Func<T, TKey> keySelector, Func<T, TOrder> orderSelector)
        {
            return source.AsEnumerable().GroupBy(keySelector).Select(g => g.OrderBy(orderSelector).Last()).AsQueryable();
        }
    }
}
