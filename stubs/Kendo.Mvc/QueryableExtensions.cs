// Stand-in for Kendo.Mvc (not served here): ToDataSourceResult filters, sorts, counts and pages rows as a
// DataSourceRequest asks, in the query's own provider (SQL for Entity Framework, in memory for arrays).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Kendo.Mvc.UI;

namespace Kendo.Mvc.Extensions
{
    /// <summary>
    /// Applies a grid's request to rows.
    /// </summary>
    public static class QueryableExtensions
    {
        /// <summary>
        /// The page of rows the request asks for, and the count of all rows that pass its filter.
        /// </summary>
        public static DataSourceResult ToDataSourceResult(this IEnumerable enumerable, DataSourceRequest request)
        {
            return enumerable.AsQueryable().ToDataSourceResult(request);
        }

        /// <summary>
        /// The page of rows the request asks for, and the count of all rows that pass its filter. Without a
        /// request every row is given.
        /// </summary>
        public static DataSourceResult ToDataSourceResult(this IQueryable queryable, DataSourceRequest request)
        {
            request = request ?? new DataSourceRequest();
            var row = Expression.Parameter(queryable.ElementType, "row");
            if (request.Filter != null)
            {
                queryable = Call(queryable, "Where", Expression.Lambda(FilterExpression(request.Filter, row), row));
            }
            var total = queryable.Provider.Execute<int>(
                Expression.Call(typeof(Queryable), "Count", new[] { queryable.ElementType }, queryable.Expression));

            var orders = (request.Sorts ?? new SortDescriptor[0]).ToList();
            if (!orders.Any() && request.PageSize > 0 && !(queryable is EnumerableQuery))
            {
                // Entity Framework pages only ordered rows: the first simple property orders them.
                var first = queryable.ElementType.GetProperties().First(el => IsSimple(el.PropertyType));
                orders.Add(new SortDescriptor { Member = first.Name });
            }
            for (var i = 0; i < orders.Count; i++)
            {
                var method = (i == 0 ? "OrderBy" : "ThenBy") + (orders[i].SortDirection == ListSortDirection.Descending ? "Descending" : "");
                queryable = Call(queryable, method, Expression.Lambda(Expression.PropertyOrField(row, orders[i].Member), row));
            }
            if (request.PageSize > 0)
            {
                queryable = Call(queryable, "Skip", Expression.Constant((request.Page - 1) * request.PageSize));
                queryable = Call(queryable, "Take", Expression.Constant(request.PageSize));
            }

            var rows = new List<object>();
            foreach (var item in queryable)
            {
                rows.Add(item);
            }
            return new DataSourceResult { Data = rows, Total = total };
        }

        /// <summary>
        /// The elements of a non-generic sequence (such as DataSourceResult.Data) as a query of T.
        /// </summary>
        public static IQueryable<T> AsQueryable<T>(this IEnumerable source)
        {
            return source.Cast<T>().AsQueryable();
        }

        private static IQueryable Call(IQueryable queryable, string method, Expression argument)
        {
            var lambda = argument as LambdaExpression;
            var types = lambda == null || method == "Where"
                ? new[] { queryable.ElementType }
                : new[] { queryable.ElementType, lambda.Body.Type };
            return queryable.Provider.CreateQuery(Expression.Call(typeof(Queryable), method, types, queryable.Expression,
                lambda == null ? argument : Expression.Quote(lambda)));
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
        }

        private static Expression FilterExpression(FilterNode node, ParameterExpression row)
        {
            if (node.Logic != null)
            {
                var left = FilterExpression(node.Children[0], row);
                var right = FilterExpression(node.Children[1], row);
                return node.Logic == "and" ? Expression.AndAlso(left, right) : Expression.OrElse(left, right);
            }

            var member = Expression.PropertyOrField(row, node.Member);
            var type = member.Type;
            var canBeNull = !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            var isNull = canBeNull ? Expression.Equal(member, Expression.Constant(null, type)) : (Expression)Expression.Constant(false);
            switch (node.Operator)
            {
                case "isnull":
                    return isNull;
                case "isnotnull":
                    return Expression.Not(isNull);
                case "isempty":
                    return Expression.Equal(member, Expression.Constant(""));
                case "isnotempty":
                    return Expression.NotEqual(member, Expression.Constant(""));
            }

            if (type == typeof(string))
            {
                return StringCondition(member, node.Operator, Convert.ToString(node.Value).ToLower());
            }
            return Expression.MakeBinary(Comparisons[node.Operator], member, Expression.Constant(ChangeType(node.Value, type), type));
        }

        private static readonly Dictionary<string, ExpressionType> Comparisons = new Dictionary<string, ExpressionType>
        {
            { "eq", ExpressionType.Equal }, { "neq", ExpressionType.NotEqual },
            { "lt", ExpressionType.LessThan }, { "lte", ExpressionType.LessThanOrEqual },
            { "gt", ExpressionType.GreaterThan }, { "gte", ExpressionType.GreaterThanOrEqual }
        };

        private static readonly Dictionary<string, string> TextMethods = new Dictionary<string, string>
        {
            { "contains", "Contains" }, { "startswith", "StartsWith" }, { "endswith", "EndsWith" }
        };

        /// <summary>
        /// A condition on a text (eq, neq, contains, doesnotcontain, startswith, endswith), regardless of letter case;
        /// a null text passes only the negative operators.
        /// </summary>
        private static Expression StringCondition(Expression member, string op, string value)
        {
            if (op == "neq" || op == "doesnotcontain")
            {
                return Expression.Not(StringCondition(member, op == "neq" ? "eq" : "contains", value));
            }
            var lower = Expression.Call(member, "ToLower", Type.EmptyTypes);
            var constant = Expression.Constant(value);
            var condition = op == "eq" ? Expression.Equal(lower, constant) : (Expression)Expression.Call(lower, TextMethods[op], null, constant);
            return Expression.AndAlso(Expression.NotEqual(member, Expression.Constant(null, typeof(string))), condition);
        }

        /// <summary>
        /// The value as the member's type: text of a number, date or flag is read in the invariant culture.
        /// </summary>
        private static object ChangeType(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return value == null || target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
