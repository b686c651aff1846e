/*
 * Include by lambda: the member text, e.g. x.Employee.Position, is cut after its first dot to
 * Employee.Position for Entity Framework Include; a body that is not a member access throws
 * InvalidCastException.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Dashboard.DB.Models.ModelExt
{
    public static class IQueryableExt
    {
        public static IQueryable<T> IncludeExt<T, TProperty>(this IQueryable<T> source, Expression<Func<T, TProperty>> path)
        {
            string memberText = ((MemberExpression)path.Body).ToString();
            int dotIndex = memberText.IndexOf('.');
            string includePath = memberText.Substring(dotIndex + 1);
            return System.Data.Entity.QueryableExtensions.Include(source, includePath) ?? source;
        }
    }
}
