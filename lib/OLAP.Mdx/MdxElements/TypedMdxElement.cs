using System.Collections.Generic;
using System.Linq;

namespace OLAP.Mdx.MdxElements
{
    /// <summary>
    /// Множество "{a, b, ...}".
    /// </summary>
    public class TypedMdxElement : MdxElement
    {
        private readonly IMdxElement[] _items;

        /// <summary>
        /// Множество из элементов (членов, кортежей, диапазонов, множеств).
        /// </summary>
        public TypedMdxElement(params IMdxElement[] items)
        {
            _items = items;
        }

        /// <summary>
        /// Множество из элементов.
        /// </summary>
        public TypedMdxElement(IEnumerable<IMdxElement> items) : this(items.ToArray())
        {
        }

        /// <summary>
        /// Множество мер по именам.
        /// </summary>
        public TypedMdxElement(params string[] measures) : this(measures.Select(m => new MdxMeasureElement(m)))
        {
        }

        public override IEnumerable<IMdxElement> GetChildren()
        {
            return _items;
        }

        public override string ToString()
        {
            return "{" + string.Join(", ", _items.Select(i => i.ToString())) + "}";
        }
    }

    /// <summary>
    /// Соединение элементов: кортеж "(a, b)", если все - члены, иначе crossjoin "{a} * {b}".
    /// </summary>
    public class UnionMdxElement : MdxElement
    {
        private readonly IMdxElement[] _parts;

        /// <summary>
        /// Соединение частей.
        /// </summary>
        public UnionMdxElement(params IMdxElement[] parts)
        {
            _parts = parts;
        }

        public override IEnumerable<IMdxElement> GetChildren()
        {
            return _parts;
        }

        public override string ToString()
        {
            return Crossjoin(_parts);
        }
    }

    /// <summary>
    /// Ось с отбрасыванием пустых позиций (NON EMPTY); несколько множеств перемножаются.
    /// </summary>
    public class MdxNonEmpty : MdxElement
    {
        /// <summary>
        /// Множества оси.
        /// </summary>
        internal IMdxElement[] Sets { get; private set; }

        /// <summary>
        /// NON EMPTY для множеств.
        /// </summary>
        public MdxNonEmpty(params IMdxElement[] sets)
        {
            Sets = sets;
        }

        /// <summary>
        /// NON EMPTY для множеств.
        /// </summary>
        public MdxNonEmpty(IEnumerable<IMdxElement> sets) : this(sets.ToArray())
        {
        }

        public override IEnumerable<IMdxElement> GetChildren()
        {
            return Sets;
        }

        public override string ToString()
        {
            return Crossjoin(Sets);
        }
    }

    /// <summary>
    /// Функция "NonEmpty(set[, measures])".
    /// </summary>
    public class MdxNonempty : MdxFunction
    {
        /// <summary>
        /// Непустые кортежи множества (по мерам measures, если заданы).
        /// </summary>
        public MdxNonempty(IMdxElement set, IMdxElement measures = null)
            : base("NonEmpty", Set(set), measures == null ? null : Set(measures))
        {
        }

        /// <summary>
        /// Непустые кортежи произведения множеств sets по множеству (произведению) measures.
        /// </summary>
        public MdxNonempty(IEnumerable<IMdxElement> sets, IEnumerable<IMdxElement> measures)
            : this(new MdxText(Crossjoin(sets), sets), new MdxText(Crossjoin(measures), measures))
        {
        }
    }

    /// <summary>
    /// Непустые кортежи множества по списку мер: "NonEmpty(set[, {measures}])".
    /// </summary>
    public class MdxNonEmptyJoined : MdxNonempty
    {
        /// <summary>
        /// Непустые кортежи множества (по мерам measures, если заданы).
        /// </summary>
        public MdxNonEmptyJoined(IMdxElement set, IEnumerable<MdxMeasureElement> measures = null)
            : base(set, measures == null ? null : new TypedMdxElement(measures))
        {
        }
    }

    /// <summary>
    /// "TopCount(set, count[, measure])".
    /// </summary>
    public class MdxTopCountElement : MdxFunction
    {
        /// <summary>
        /// Первые count кортежей множества (по убыванию measure, если задана).
        /// </summary>
        public MdxTopCountElement(IMdxElement set, int count, IMdxElement measure = null) : base("TopCount", Set(set), count, measure)
        {
        }
    }

    /// <summary>
    /// "Order(set, expression, ASC|DESC)".
    /// </summary>
    public class MdxOrder : MdxFunction
    {
        /// <summary>
        /// Множество, упорядоченное по выражению by в направлении dir ("asc"/"desc").
        /// </summary>
        public MdxOrder(IMdxElement set, IMdxElement by, string dir) : base("Order", Set(set), by, (dir ?? "asc").ToUpperInvariant())
        {
        }
    }

    /// <summary>
    /// Именованное множество из WITH: "[name]".
    /// </summary>
    public class MdxSetName : MdxElement
    {
        private readonly string _name;

        /// <summary>
        /// Ссылка на множество name.
        /// </summary>
        public MdxSetName(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return Bracket(_name);
        }
    }

    /// <summary>
    /// Ось запроса: уровни (перемножаются) и признак NON EMPTY, взятый из MdxNonEmpty.
    /// </summary>
    public class MdxRowElement : MdxElement
    {
        private readonly List<IMdxElement> _levels = new List<IMdxElement>();
        private bool _nonEmpty;

        /// <summary>
        /// Ось из элементов; содержимое MdxNonEmpty становится уровнями оси с NON EMPTY.
        /// </summary>
        internal MdxRowElement(IEnumerable<IMdxElement> elements)
        {
            foreach (var element in elements)
            {
                var nonEmpty = element as MdxNonEmpty;
                _nonEmpty |= nonEmpty != null;
                _levels.AddRange(nonEmpty != null ? nonEmpty.Sets : new[] { element });
            }
        }

        /// <summary>
        /// На оси нет уровней.
        /// </summary>
        public bool IsEmpty()
        {
            return _levels.Count == 0;
        }

        /// <summary>
        /// Убирает последний уровень.
        /// </summary>
        internal void RemoveLast()
        {
            if (_levels.Count > 0)
            {
                _levels.RemoveAt(_levels.Count - 1);
            }
        }

        public override IEnumerable<IMdxElement> GetChildren()
        {
            return _levels;
        }

        /// <summary>
        /// Текст оси: "[NON EMPTY ]{set}" или "[NON EMPTY ]{a} * {b}"; orderBy - выражение сортировки с направлением.
        /// </summary>
        internal string ToAxis(string orderBy)
        {
            var set = AsSet(new MdxText(Crossjoin(_levels)));
            return (_nonEmpty ? "NON EMPTY " : "") + (orderBy == null ? set : "Order(" + set + ", " + orderBy + ")");
        }

        public override string ToString()
        {
            return ToAxis(null);
        }
    }
}
