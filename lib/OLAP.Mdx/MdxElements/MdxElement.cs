using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OLAP.Mdx.MdxElements
{
    /// <summary>
    /// Основа элементов запроса: текст MDX и общие правила его записи.
    /// </summary>
    public abstract class MdxElement : IMdxElement
    {
        /// <summary>
        /// Элемент - один член (или мера), а не множество и не выражение.
        /// </summary>
        internal virtual bool IsMember
        {
            get { return false; }
        }

        /// <summary>
        /// Вложенные элементы.
        /// </summary>
        public virtual IEnumerable<IMdxElement> GetChildren()
        {
            return Enumerable.Empty<IMdxElement>();
        }

        /// <summary>
        /// Текст MDX.
        /// </summary>
        public abstract override string ToString();

        /// <summary>
        /// Элемент как множество: "{...}".
        /// </summary>
        internal static string AsSet(IMdxElement element)
        {
            var text = element.ToString();
            return text.StartsWith("{") ? text : "{" + text + "}";
        }

        /// <summary>
        /// Аргумент-множество функции: текст "{...}", вложенный элемент - сам element.
        /// </summary>
        internal static IMdxElement Set(IMdxElement element)
        {
            return new MdxText(AsSet(element), element);
        }

        /// <summary>
        /// Кортеж "(a, b)", если все части - члены; иначе crossjoin "{a} * {b}". Одна часть пишется как есть.
        /// </summary>
        internal static string Crossjoin(IEnumerable<IMdxElement> parts)
        {
            var items = parts.ToArray();
            if (items.Length == 1)
            {
                return items[0].ToString();
            }
            if (items.All(IsMemberElement))
            {
                return "(" + string.Join(", ", items.Select(i => i.ToString())) + ")";
            }
            return string.Join(" * ", items.Select(AsSet));
        }

        /// <summary>
        /// Элемент - член.
        /// </summary>
        internal static bool IsMemberElement(IMdxElement element)
        {
            var mdxElement = element as MdxElement;
            return mdxElement != null && mdxElement.IsMember;
        }

        /// <summary>
        /// Имя в квадратных скобках с удвоением "]".
        /// </summary>
        internal static string Bracket(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Число в записи MDX.
        /// </summary>
        internal static string Number(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Функция MDX "Name(a, b, ...)"; аргументы null пропускаются.
    /// </summary>
    public abstract class MdxFunction : MdxElement
    {
        private readonly string _name;
        private readonly object[] _arguments;

        /// <summary>
        /// Функция name с аргументами (элементами, числами, словами).
        /// </summary>
        protected MdxFunction(string name, params object[] arguments)
        {
            _name = name;
            _arguments = arguments.Where(a => a != null).ToArray();
        }

        public override IEnumerable<IMdxElement> GetChildren()
        {
            return _arguments.OfType<IMdxElement>();
        }

        public override string ToString()
        {
            return _name + "(" + string.Join(", ", _arguments) + ")";
        }
    }
}
