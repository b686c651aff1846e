using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Caching;

namespace Core.Web.Helpers
{
    /// <summary>
    /// Поиск по списку, который загружается один раз и хранится в кэше приложения.
    /// </summary>
    public static class CacheHelper
    {
        /// <summary>
        /// Элементы группы, название которых содержит query (без учёта регистра), не больше maxCount.
        /// Список группы загружается через load и хранится в кэше cacheMinutes минут.
        /// </summary>
        public static IEnumerable<Pair> SearchWithCache(HttpContext context, string query, string group,
            Func<IEnumerable<Pair>> load, int cacheMinutes, int maxCount)
        {
            var key = typeof(CacheHelper).FullName + ":" + group;
            var items = context.Cache[key] as Pair[];
            if (items == null)
            {
                items = load().ToArray();
                context.Cache.Insert(key, items, null, DateTime.Now.AddMinutes(cacheMinutes), Cache.NoSlidingExpiration);
            }
            query = query ?? "";
            return items
                .Where(el => el.name != null && el.name.IndexOf(query, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .Take(maxCount)
                .ToArray();
        }
    }
}
