/*
 * Turns grid conditions and a sort string into expression trees over T. ApplyFilters folds every
 * condition from BuildCondition into one predicate and passes it to Queryable.Where. ApplySorts
 * turns each comma-separated part into a chained OrderBy or ThenBy call. Fields are looked up by
 * name with Expression.Property, so each name must match a public property or field of T;
 * otherwise an ArgumentException is thrown.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Linq.Kendo.Filters
{
    /// <summary>
    /// Применение фильтров и сортировок грида к IQueryable через деревья выражений.
    /// </summary>
    public static class GridOperationMngr
    {
        /// <summary>
        /// Оставляет строки, подходящие под фильтр.
        /// </summary>
        public static IQueryable<T> ApplyFilters<T>(IQueryable<T> rows, FilterGrid filter)
        {
            // With no conditions, no Where is added and the query is returned as is.
            if (filter == null || filter.Filters == null || filter.Filters.Count == 0)
                return rows;
            var parameter = Expression.Parameter(typeof(T), "el");
            // Any Logic other than "or" (in any case), including null, joins the conditions with
            // AndAlso.
            var isOr = string.Equals(filter.Logic, "or", StringComparison.OrdinalIgnoreCase);
            Expression body = null;
            foreach (var condition in filter.Filters)
            {
                var next = BuildCondition(parameter, condition);
                // This is a left fold: for conditions A, B, C with "or", body becomes (A || B) ||
                // C.
                body = body == null ? next : isOr ? Expression.OrElse(body, next) : Expression.AndAlso(body, next);
            }
            return rows.Where(Expression.Lambda<Func<T, bool>>(body, parameter));
        }

        /// <summary>
        /// Сортирует строки по строке вида "field1 asc, field2 desc"; пустая строка оставляет порядок.
        /// </summary>
        public static IQueryable<T> ApplySorts<T>(IQueryable<T> rows, string sortExpression)
        {
            if (string.IsNullOrWhiteSpace(sortExpression))
                return rows;
            var first = true;
            foreach (var part in sortExpression.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Only the second space-separated word is read as the direction, and anything but
                // "desc" sorts ascending; for example, "Name  desc" with two spaces gives an empty
                // second word and sorts ascending.
                var pieces = part.Trim().Split(' ');
                var parameter = Expression.Parameter(typeof(T), "el");
                var property = Expression.Property(parameter, pieces[0]);
                var desc = pieces.Length > 1 && pieces[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                // Only the first part uses OrderBy; later parts use ThenBy, so "Name desc, Id"
                // becomes OrderByDescending(Name).ThenBy(Id).
                var method = (first ? "OrderBy" : "ThenBy") + (desc ? "Descending" : "");
                // Quote wraps the key selector so the provider receives it as an expression rather
                // than a compiled delegate.
                var call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), property.Type },
                    rows.Expression, Expression.Quote(Expression.Lambda(property, parameter)));
                rows = rows.Provider.CreateQuery<T>(call);
                first = false;
            }
            return rows;
        }

        private static Expression BuildCondition(ParameterExpression parameter, TypedGridFilter condition)
        {
            Expression property = Expression.Property(parameter, condition.Field);
            var value = condition.Value;
            // A value of another runtime type, such as the string "5" for an int property, is
            // converted with Convert.ChangeType, which throws if the conversion fails.
            if (value != null && property.Type != value.GetType())
            {
                // ChangeType cannot target Nullable<T>, so an int? property converts to int, and
                // the next line types the constant back as int?.
                var target = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
                value = Convert.ChangeType(value, target);
            }
            // A null value is accepted only for reference or nullable properties; for a
            // non-nullable value type, Expression.Constant throws.
            var constant = Expression.Constant(value, property.Type);
            // A null operator and any unknown operator fall through to equality.
            switch ((condition.Operator ?? "eq").ToLowerInvariant())
            {
                case "neq": return Expression.NotEqual(property, constant);
                case "lt": return Expression.LessThan(property, constant);
                case "lte": return Expression.LessThanOrEqual(property, constant);
                case "gt": return Expression.GreaterThan(property, constant);
                case "gte": return Expression.GreaterThanOrEqual(property, constant);
                case "contains": return StringCall(property, "Contains", constant);
                // The negation wraps the null guard too, so rows whose property is null match
                // doesnotcontain.
                case "doesnotcontain": return Expression.Not(StringCall(property, "Contains", constant));
                case "startswith": return StringCall(property, "StartsWith", constant);
                case "endswith": return StringCall(property, "EndsWith", constant);
                default: return Expression.Equal(property, constant);
            }
        }

        private static Expression StringCall(Expression property, string method, Expression constant)
        {
            // The null check runs first through AndAlso, so a null string gives false instead of
            // calling the method on null.
            var notNull = Expression.NotEqual(property, Expression.Constant(null, typeof(string)));
            return Expression.AndAlso(notNull, Expression.Call(property, typeof(string).GetMethod(method, new[] { typeof(string) }), constant));
        }
    }
}
