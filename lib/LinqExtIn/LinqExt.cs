using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace LinqExtIn
{
    /// <summary>
    /// Расширения LINQ. Выполняются в памяти, LeftJoin двух запросов - одним запросом к базе.
    /// </summary>
    public static class LinqExt
    {
        /// <summary>
        /// Левое соединение: каждый элемент outer попадает в результат, при отсутствии пары inner передаётся default.
        /// </summary>
        public static IEnumerable<TResult> LeftJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner,
            Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TResult> resultSelector)
        {
            return outer.GroupJoin(inner, outerKeySelector, innerKeySelector, (o, items) => new { o, items })
                        .SelectMany(g => g.items.DefaultIfEmpty(), (g, i) => resultSelector(g.o, i));
        }

        /// <summary>
        /// Левое соединение двух запросов: тот же результат, что у соединения в памяти, одним запросом к базе.
        /// </summary>
        public static IQueryable<TResult> LeftJoin<TOuter, TInner, TKey, TResult>(this IQueryable<TOuter> outer, IQueryable<TInner> inner,
            Expression<Func<TOuter, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, TInner, TResult>> resultSelector)
        {
            var group = Expression.Parameter(typeof(LeftJoinGroup<TOuter, TInner>), "g");
            var body = new ParameterReplacer(resultSelector.Parameters[0], Expression.Property(group, "Outer")).Visit(resultSelector.Body);
            return outer.GroupJoin(inner, outerKeySelector, innerKeySelector, (o, items) => new LeftJoinGroup<TOuter, TInner> { Outer = o, Items = items })
                        .SelectMany(g => g.Items.DefaultIfEmpty(), Expression.Lambda<Func<LeftJoinGroup<TOuter, TInner>, TInner, TResult>>(body, group, resultSelector.Parameters[1]));
        }

        /// <summary>
        /// Элемент outer и его пары из inner.
        /// </summary>
        private class LeftJoinGroup<TOuter, TInner>
        {
            public TOuter Outer { get; set; }
            public IEnumerable<TInner> Items { get; set; }
        }

        /// <summary>
        /// Заменяет параметр выражения другим выражением.
        /// </summary>
        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _parameter;
            private readonly Expression _replacement;

            public ParameterReplacer(ParameterExpression parameter, Expression replacement)
            {
                _parameter = parameter;
                _replacement = replacement;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _parameter ? _replacement : node;
            }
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
