using System.Collections.Generic;

namespace OLAP.Mdx.MdxElements
{
    /// <summary>
    /// Мера "[Measures].[name]" (в том числе вычисляемый член из WITH).
    /// </summary>
    public class MdxMeasureElement : MdxElement
    {
        private readonly string _name;

        /// <summary>
        /// Мера по имени.
        /// </summary>
        public MdxMeasureElement(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Мера из имени.
        /// </summary>
        public static implicit operator MdxMeasureElement(string name)
        {
            return new MdxMeasureElement(name);
        }

        internal override bool IsMember
        {
            get { return true; }
        }

        /// <summary>
        /// Мера с обратным знаком: "-[Measures].[name]".
        /// </summary>
        public IMdxElement Minus
        {
            get { return new MdxText("-" + this); }
        }

        public override string ToString()
        {
            return "[Measures]." + Bracket(_name);
        }
    }

    /// <summary>
    /// Вычисляемая мера: "MEMBER [Measures].[name] AS expression".
    /// </summary>
    public class MdxMember : MdxWithElement
    {
        /// <summary>
        /// Вычисляемая мера name со значением expression.
        /// </summary>
        public MdxMember(string name, IMdxElement expression) : base("MEMBER " + new MdxMeasureElement(name), expression)
        {
        }

        /// <summary>
        /// Вычисляемая мера name, равная мере measure.
        /// </summary>
        public MdxMember(string name, string measure) : this(name, new MdxMeasureElement(measure))
        {
        }
    }

    /// <summary>
    /// Элемент WITH: "заголовок AS выражение".
    /// </summary>
    public abstract class MdxWithElement : MdxElement
    {
        private readonly string _head;
        private readonly IMdxElement _expression;

        /// <summary>
        /// Определение head со значением expression.
        /// </summary>
        protected MdxWithElement(string head, IMdxElement expression)
        {
            _head = head;
            _expression = expression;
        }

        public override IEnumerable<IMdxElement> GetChildren()
        {
            return new[] { _expression };
        }

        public override string ToString()
        {
            return _head + " AS " + _expression;
        }
    }
}
