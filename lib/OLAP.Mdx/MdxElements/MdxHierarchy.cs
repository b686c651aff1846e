using System.Collections.Generic;
using System.Linq;

namespace OLAP.Mdx.MdxElements
{
    /// <summary>
    /// Иерархия (или уровень) куба по уникальному имени, например "[Dates].[Date]". Как член - её член по умолчанию.
    /// </summary>
    public class MdxHierarchy : MdxElement
    {
        /// <summary>
        /// Иерархия по уникальному имени.
        /// </summary>
        public MdxHierarchy(string uniqueName)
        {
            Name = uniqueName;
        }

        /// <summary>
        /// Уникальное имя иерархии.
        /// </summary>
        public string Name { get; private set; }

        internal override bool IsMember
        {
            get { return true; }
        }

        /// <summary>
        /// Член по ключу: "[h].&amp;[key]".
        /// </summary>
        public MdxValueElement Value(string key)
        {
            return new MdxValueElement(this, key, null);
        }

        /// <summary>
        /// Член по составному ключу: "[h].&amp;[k1]&amp;[k2]".
        /// </summary>
        public MdxValueElement Value(string[] keys)
        {
            return new MdxValueElement(this, null, keys);
        }

        /// <summary>
        /// Диапазон членов по ключам: "[h].&amp;[from]:[h].&amp;[to]".
        /// </summary>
        public IMdxElement Range(string fromKey, string toKey)
        {
            return new MdxRangeElement(Value(fromKey), Value(toKey));
        }

        /// <summary>
        /// Множество "[h].Children".
        /// </summary>
        public IMdxElement Children()
        {
            return new MdxText(Name + ".Children");
        }

        /// <summary>
        /// Множество "[h].Members".
        /// </summary>
        public IMdxElement Members()
        {
            return new MdxText(Name + ".Members");
        }

        /// <summary>
        /// Текущий член "[h].CurrentMember".
        /// </summary>
        public MdxValueElement CurrentMember()
        {
            return new MdxValueElement(this, Name + ".CurrentMember");
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Член иерархии. Name - имя его иерархии.
    /// </summary>
    public class MdxValueElement : MdxHierarchy
    {
        private readonly string _member;

        /// <summary>
        /// Член иерархии по ключу key или, если задан, по составному ключу keys.
        /// </summary>
        public MdxValueElement(MdxHierarchy hierarchy, string key, string[] keys)
            : this(hierarchy, hierarchy.Name + "." + string.Concat((keys ?? new[] { key }).Select(k => "&" + Bracket(k))))
        {
        }

        internal MdxValueElement(MdxHierarchy hierarchy, string member) : base(hierarchy.Name)
        {
            _member = member;
        }

        /// <summary>
        /// Член на n позиций раньше: "member.Lag(n)".
        /// </summary>
        public MdxValueElement Lag(int count)
        {
            return new MdxValueElement(this, _member + ".Lag(" + count + ")");
        }

        /// <summary>
        /// Ключ члена: "member.Properties("KEY")".
        /// </summary>
        public IMdxElement KeyPropertie()
        {
            return new MdxText(_member + ".Properties(\"KEY\")");
        }

        public override string ToString()
        {
            return _member;
        }
    }

    /// <summary>
    /// Диапазон членов "from:to".
    /// </summary>
    public class MdxRangeElement : MdxElement
    {
        private readonly MdxValueElement _from;
        private readonly MdxValueElement _to;

        /// <summary>
        /// Диапазон от члена from до члена to включительно.
        /// </summary>
        public MdxRangeElement(MdxValueElement from, MdxValueElement to)
        {
            _from = from;
            _to = to;
        }

        public override IEnumerable<IMdxElement> GetChildren()
        {
            return new IMdxElement[] { _from, _to };
        }

        public override string ToString()
        {
            return _from + ":" + _to;
        }
    }

    /// <summary>
    /// Готовый текст элемента (множества или выражения) с вложенными элементами, из которых он составлен.
    /// </summary>
    internal class MdxText : MdxElement
    {
        private readonly string _text;
        private readonly IEnumerable<IMdxElement> _children;

        internal MdxText(string text, params IMdxElement[] children) : this(text, (IEnumerable<IMdxElement>)children)
        {
        }

        internal MdxText(string text, IEnumerable<IMdxElement> children)
        {
            _text = text;
            _children = children;
        }

        public override IEnumerable<IMdxElement> GetChildren()
        {
            return _children;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
