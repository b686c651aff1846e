using System.Collections.Generic;
using System.Linq;

namespace Linq.Kendo.Filters
{
    /// <summary>
    /// Приведение фильтров и сортировок грида к полям и типам модели.
    /// </summary>
    public abstract class ConvertFilter
    {
        /// <summary>
        /// Имя свойства модели для поля грида.
        /// </summary>
        public abstract string CastFieldName(string fieldName);

        /// <summary>
        /// Значение фильтра, приведённое к типу свойства.
        /// </summary>
        public abstract object CastValue(GridFilter el);

        /// <summary>
        /// Фильтр грида с приведёнными полями и значениями; без фильтра - пустой.
        /// </summary>
        public FilterGrid ToFilterGrid(GridFilterContainer filter)
        {
            var filters = filter == null || filter.Filters == null ? new List<GridFilter>() : filter.Filters;
            return new FilterGrid
            {
                Logic = filter == null || string.IsNullOrEmpty(filter.Logic) ? "and" : filter.Logic,
                Filters = filters.Select(el => new TypedGridFilter
                {
                    Field = CastFieldName(el.Field),
                    Operator = el.Operator ?? "eq",
                    Value = CastValue(el)
                }).ToList()
            };
        }

        /// <summary>
        /// Строка сортировки вида "field1 asc, field2 desc".
        /// </summary>
        public string ToSortExpression(List<GridSort> sorts)
        {
            return string.Join(", ", sorts.Select(el => CastFieldName(el.Field) + (el.Dir == "desc" ? " desc" : " asc")));
        }
    }
}
