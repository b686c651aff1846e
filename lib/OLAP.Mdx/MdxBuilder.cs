// Форма текста, который строит MdxBuilder.Build() (его разбирает заменитель сервера OLAP):
//
//   WITH
//    MEMBER [Measures].[name] AS <выражение>
//    SET [name] AS {<множество>}
//   SELECT [NON EMPTY ]<множество> ON COLUMNS[, [NON EMPTY ]<множество> ON ROWS]
//   FROM [cube]
//   [WHERE (<срез>)]
//
// - WITH есть, если заданы члены/множества (в порядке With). Оси: нет столбцов и строк - "SELECT FROM";
//   есть строки без столбцов - столбцы "{}". Каждая строка текста - одно предложение.
// - Член: "[h].&[key]", составной ключ "[h].&[k1]&[k2]" ("]" в ключе удваивается); мера "[Measures].[name]";
//   иерархия без ключа - её член по умолчанию; "[h].CurrentMember", "<член>.Lag(n)",
//   "<член>.Properties("KEY")", "[Dates].[Календарная].CurrentMember.Parent.Children.Count".
// - Множество: "{a, b}", диапазон "<член>:<член>", "[h].Children", "[h].Members", "[set name]".
// - Кортеж "(a, b)" - если все части члены; иначе произведение "{a} * {b}". Ось и срез из нескольких элементов
//   пишутся так же; срез всегда в скобках.
// - Функции: Sum(set, e), Avg(set, e), Divide(a, b[, alt]), Round(e, n), IIf(c, a, b), IsEmpty(e), NULL,
//   NonEmpty(set[, set]), TopCount(set, n[, e]), Order(set, e, ASC|DESC), Generate(set, set),
//   PeriodsToDate(level, member); арифметика "(a - b)", "(a * b)", "(a / n)", унарный минус "-[Measures].[m]".
// - Числа - в инвариантной культуре.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OLAP.Mdx.MdxElements;

namespace OLAP.Mdx
{
    /// <summary>
    /// Построитель MDX-запроса (форма текста описана в начале файла).
    /// </summary>
    public class MdxBuilder : IMdxBuilder
    {
        private string _cube;
        private IMdxElement[] _columns = new IMdxElement[0];
        private MdxRowElement _rows = new MdxRowElement(new IMdxElement[0]);
        private readonly List<IMdxElement> _where = new List<IMdxElement>();
        private readonly List<IMdxElement> _with = new List<IMdxElement>();

        public IMdxBuilder Cube(string name)
        {
            _cube = name;
            return this;
        }

        public IMdxBuilder Columns(params IMdxElement[] columns)
        {
            _columns = columns;
            return this;
        }

        public IMdxBuilder Columns(IEnumerable<IMdxElement> columns)
        {
            return Columns(columns.ToArray());
        }

        public IMdxBuilder Rows(params IMdxElement[] rows)
        {
            _rows = new MdxRowElement(rows);
            return this;
        }

        public IMdxBuilder Rows(IEnumerable<IMdxElement> rows)
        {
            return Rows(rows.ToArray());
        }

        public IMdxBuilder Where(IEnumerable<IMdxElement> where)
        {
            _where.AddRange(where);
            return this;
        }

        public IMdxBuilder With(params IMdxElement[] mdxMembers)
        {
            _with.AddRange(mdxMembers);
            return this;
        }

        public IMdxBuilder With(IEnumerable<IMdxElement> mdxMembers)
        {
            return With(mdxMembers.ToArray());
        }

        public IMdxBuilder OrderBy(string measureOrDimension, string dir)
        {
            OrderBy_MeasureOrDimension = measureOrDimension;
            OrderBy_Dir = dir;
            return this;
        }

        public string Build()
        {
            var query = new StringBuilder();
            if (_with.Count > 0)
            {
                query.AppendLine("WITH");
                _with.ForEach(w => query.AppendLine(" " + w));
            }
            query.Append("SELECT");
            var columns = new MdxRowElement(_columns);
            if (!columns.IsEmpty() || !_rows.IsEmpty())
            {
                query.Append(" " + (columns.IsEmpty() ? "{}" : columns.ToString()) + " ON COLUMNS");
            }
            if (!_rows.IsEmpty())
            {
                query.Append(", " + _rows.ToAxis(OrderByExpression()) + " ON ROWS");
            }
            query.AppendLine().Append("FROM " + MdxElement.Bracket(_cube));
            if (_where.Count > 0)
            {
                var slicer = MdxElement.Crossjoin(_where);
                query.AppendLine().Append("WHERE " + (slicer.StartsWith("(") ? slicer : "(" + slicer + ")"));
            }
            return query.ToString();
        }

        /// <summary>
        /// Выражение сортировки строк: "мера, DIR" или null.
        /// </summary>
        private string OrderByExpression()
        {
            if (string.IsNullOrWhiteSpace(OrderBy_MeasureOrDimension))
            {
                return null;
            }
            var by = OrderBy_MeasureOrDimension.StartsWith("[") ? OrderBy_MeasureOrDimension : new MdxMeasureElement(OrderBy_MeasureOrDimension).ToString();
            return by + ", " + (OrderBy_Dir ?? "asc").ToUpperInvariant();
        }

        public void RemoveLastRow()
        {
            _rows.RemoveLast();
        }

        public string CubeName
        {
            get { return _cube; }
        }

        public IMdxElement[] ColumnsGet
        {
            get { return _columns; }
        }

        public MdxRowElement RowsGet
        {
            get { return _rows; }
        }

        public IMdxElement[] WhereGet
        {
            get { return _where.ToArray(); }
        }

        public IMdxElement[] WithGet
        {
            get { return _with.ToArray(); }
        }

        public string OrderBy_MeasureOrDimension { get; private set; }

        public string OrderBy_Dir { get; private set; }
    }
}
