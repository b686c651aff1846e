using System.Collections.Generic;
using OLAP.Mdx.MdxElements;

namespace OLAP.Mdx
{
    /// <summary>
    /// Построитель MDX-запроса.
    /// </summary>
    public interface IMdxBuilder
    {
        /// <summary>
        /// Куб запроса (FROM).
        /// </summary>
        IMdxBuilder Cube(string name);

        /// <summary>
        /// Ось столбцов; заменяет прежнюю. Несколько элементов перемножаются (crossjoin).
        /// </summary>
        IMdxBuilder Columns(params IMdxElement[] columns);

        /// <summary>
        /// Ось столбцов; заменяет прежнюю.
        /// </summary>
        IMdxBuilder Columns(IEnumerable<IMdxElement> columns);

        /// <summary>
        /// Ось строк; заменяет прежнюю. Каждый элемент - уровень строк, уровни перемножаются (crossjoin).
        /// </summary>
        IMdxBuilder Rows(params IMdxElement[] rows);

        /// <summary>
        /// Ось строк; заменяет прежнюю.
        /// </summary>
        IMdxBuilder Rows(IEnumerable<IMdxElement> rows);

        /// <summary>
        /// Добавляет элементы среза (WHERE); накапливается.
        /// </summary>
        IMdxBuilder Where(IEnumerable<IMdxElement> where);

        /// <summary>
        /// Добавляет вычисляемые члены и именованные множества (WITH); накапливается.
        /// </summary>
        IMdxBuilder With(params IMdxElement[] mdxMembers);

        /// <summary>
        /// Добавляет вычисляемые члены и именованные множества (WITH); накапливается.
        /// </summary>
        IMdxBuilder With(IEnumerable<IMdxElement> mdxMembers);

        /// <summary>
        /// Сортировка строк по мере (или выражению в скобках) в направлении "asc"/"desc".
        /// </summary>
        IMdxBuilder OrderBy(string measureOrDimension, string dir);

        /// <summary>
        /// Текст запроса.
        /// </summary>
        string Build();

        /// <summary>
        /// Убирает последний уровень строк.
        /// </summary>
        void RemoveLastRow();

        /// <summary>
        /// Имя куба.
        /// </summary>
        string CubeName { get; }

        /// <summary>
        /// Элементы оси столбцов.
        /// </summary>
        IMdxElement[] ColumnsGet { get; }

        /// <summary>
        /// Ось строк.
        /// </summary>
        MdxRowElement RowsGet { get; }

        /// <summary>
        /// Элементы среза.
        /// </summary>
        IMdxElement[] WhereGet { get; }

        /// <summary>
        /// Элементы WITH.
        /// </summary>
        IMdxElement[] WithGet { get; }

        /// <summary>
        /// Мера сортировки строк.
        /// </summary>
        string OrderBy_MeasureOrDimension { get; }

        /// <summary>
        /// Направление сортировки строк.
        /// </summary>
        string OrderBy_Dir { get; }
    }
}
