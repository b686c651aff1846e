// Stand-in: the cell set of Microsoft.AnalysisServices.AdomdClient, with the members the code reads:
// Axes[i].Set.Tuples[j].Members[k].Caption and Cells[column, row] / Cells[ordinal] with Value (double, int or null).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>
    /// Результат запроса: оси (0 - столбцы, 1 - строки) и ячейки.
    /// </summary>
    public sealed class CellSet
    {
        internal CellSet(List<Axis> axes, object[] values, int columns)
        {
            Axes = axes.AsReadOnly();
            Cells = new CellCollection(values, columns);
        }

        /// <summary>
        /// Оси запроса.
        /// </summary>
        public ReadOnlyCollection<Axis> Axes { get; private set; }

        /// <summary>
        /// Ячейки: номер ячейки - столбец + строка * число столбцов.
        /// </summary>
        public CellCollection Cells { get; private set; }
    }

    /// <summary>
    /// Ось результата.
    /// </summary>
    public sealed class Axis
    {
        internal Axis(List<Tuple> tuples)
        {
            Set = new Set(tuples);
        }

        /// <summary>
        /// Множество кортежей оси.
        /// </summary>
        public Set Set { get; private set; }
    }

    /// <summary>
    /// Множество кортежей.
    /// </summary>
    public sealed class Set
    {
        internal Set(List<Tuple> tuples)
        {
            Tuples = new TupleCollection(tuples);
        }

        /// <summary>
        /// Кортежи по порядку.
        /// </summary>
        public TupleCollection Tuples { get; private set; }
    }

    /// <summary>
    /// Кортежи оси (Count, [номер]).
    /// </summary>
    public sealed class TupleCollection : ReadOnlyCollection<Tuple>
    {
        internal TupleCollection(IList<Tuple> items) : base(items)
        {
        }
    }

    /// <summary>
    /// Кортеж: по члену на иерархию.
    /// </summary>
    public sealed class Tuple
    {
        internal Tuple(List<Member> members)
        {
            Members = members.AsReadOnly();
        }

        /// <summary>
        /// Члены кортежа.
        /// </summary>
        public ReadOnlyCollection<Member> Members { get; private set; }
    }

    /// <summary>
    /// Член иерархии (или мера).
    /// </summary>
    public sealed class Member
    {
        internal Member(string caption)
        {
            Caption = caption;
        }

        /// <summary>
        /// Подпись члена.
        /// </summary>
        public string Caption { get; private set; }
    }

    /// <summary>
    /// Ячейки результата.
    /// </summary>
    public sealed class CellCollection
    {
        private readonly object[] _values;
        private readonly int _columns;

        internal CellCollection(object[] values, int columns)
        {
            _values = values;
            _columns = columns;
        }

        /// <summary>
        /// Число ячеек.
        /// </summary>
        public int Count
        {
            get { return _values.Length; }
        }

        /// <summary>
        /// Ячейка по номеру.
        /// </summary>
        public Cell this[int ordinal]
        {
            get { return new Cell(_values[ordinal]); }
        }

        /// <summary>
        /// Ячейка столбца column в строке row.
        /// </summary>
        public Cell this[int column, int row]
        {
            get { return this[column + row * _columns]; }
        }
    }

    /// <summary>
    /// Ячейка результата.
    /// </summary>
    public sealed class Cell
    {
        internal Cell(object value)
        {
            Value = value;
        }

        /// <summary>
        /// Значение: double, int или null для пустой ячейки.
        /// </summary>
        public object Value { get; private set; }
    }
}
