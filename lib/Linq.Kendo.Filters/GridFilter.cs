using System.Collections.Generic;

namespace Linq.Kendo.Filters
{
    /// <summary>
    /// Условие фильтра грида Kendo: поле, оператор (eq, neq, lt, lte, gt, gte, contains,
    /// doesnotcontain, startswith, endswith) и значение в виде строки.
    /// </summary>
    public class GridFilter
    {
        /// <summary>
        /// Имя поля.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Оператор сравнения.
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Значение, как его прислал грид.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Фильтр грида Kendo: условия, объединённые логикой "and" или "or".
    /// </summary>
    public class GridFilterContainer
    {
        /// <summary>
        /// "and" или "or".
        /// </summary>
        public string Logic { get; set; }

        /// <summary>
        /// Условия.
        /// </summary>
        public List<GridFilter> Filters { get; set; }
    }

    /// <summary>
    /// Сортировка грида Kendo: поле и направление ("asc" или "desc").
    /// </summary>
    public class GridSort
    {
        /// <summary>
        /// Имя поля.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Направление.
        /// </summary>
        public string Dir { get; set; }
    }

    /// <summary>
    /// Условие с именем поля модели и типизированным значением.
    /// </summary>
    public class TypedGridFilter
    {
        /// <summary>
        /// Имя свойства модели.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Оператор сравнения.
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Значение, приведённое к типу поля.
        /// </summary>
        public object Value { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", Field, Operator, Value);
        }
    }

    /// <summary>
    /// Фильтр, готовый к применению к IQueryable.
    /// </summary>
    public class FilterGrid
    {
        /// <summary>
        /// "and" или "or".
        /// </summary>
        public string Logic { get; set; }

        /// <summary>
        /// Условия.
        /// </summary>
        public List<TypedGridFilter> Filters { get; set; }

        public override string ToString()
        {
            return string.Join(" " + Logic + " ", Filters);
        }
    }
}
