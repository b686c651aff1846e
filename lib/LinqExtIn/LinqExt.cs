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
        /// outer и inner читаются сразу: запрос к базе не читается, пока открыто чтение другого.
        /// </summary>
        public static IEnumerable<TResult> LeftJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner,
            Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TResult> resultSelector)
        {
            return outer.ToList().GroupJoin(inner.ToList(), outerKeySelector, innerKeySelector, (o, items) => new { o, items })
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
