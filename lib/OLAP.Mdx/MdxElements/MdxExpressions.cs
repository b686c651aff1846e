namespace OLAP.Mdx.MdxElements
{
    /// <summary>
    /// "Sum(set, expression)".
    /// </summary>
    public class MdxSum : MdxFunction
    {
        /// <summary>
        /// Сумма выражения value по множеству set.
        /// </summary>
        public MdxSum(IMdxElement set, IMdxElement value) : base("Sum", Set(set), value)
        {
        }

        /// <summary>
        /// Сумма меры measure по множеству set.
        /// </summary>
        public MdxSum(IMdxElement set, string measure) : this(set, new MdxMeasureElement(measure))
        {
        }
    }

    /// <summary>
    /// Двуместная операция "(a op b)".
    /// </summary>
    public abstract class MdxOperation : MdxElement
    {
        private readonly string _left;
        private readonly string _operation;
        private readonly string _right;

        /// <summary>
        /// Операция operation над текстами left и right.
        /// </summary>
        protected MdxOperation(object left, string operation, object right)
        {
            _left = left.ToString();
            _operation = operation;
            _right = right.ToString();
        }

        public override string ToString()
        {
            return "(" + _left + " " + _operation + " " + _right + ")";
        }
    }

    /// <summary>
    /// Разность "(a - b)".
    /// </summary>
    public class MdxSubtraction : MdxOperation
    {
        /// <summary>
        /// a - b.
        /// </summary>
        public MdxSubtraction(IMdxElement a, IMdxElement b) : base(a, "-", b)
        {
        }

        /// <summary>
        /// Разность мер.
        /// </summary>
        public MdxSubtraction(string measureA, string measureB) : this(new MdxMeasureElement(measureA), new MdxMeasureElement(measureB))
        {
        }
    }

    /// <summary>
    /// Произведение выражений "(a * b)".
    /// </summary>
    public class MdxMultiply : MdxOperation
    {
        /// <summary>
        /// a * b.
        /// </summary>
        public MdxMultiply(IMdxElement a, IMdxElement b) : base(a, "*", b)
        {
        }
    }

    /// <summary>
    /// Произведение на число "(a * n)".
    /// </summary>
    public class MdxMultiplyNumber : MdxOperation
    {
        /// <summary>
        /// a * number.
        /// </summary>
        public MdxMultiplyNumber(IMdxElement a, decimal number) : base(a, "*", Number(number))
        {
        }
    }

    /// <summary>
    /// Частное от деления на число "(a / n)".
    /// </summary>
    public class MdxDivideNumber : MdxOperation
    {
        /// <summary>
        /// a / number.
        /// </summary>
        public MdxDivideNumber(IMdxElement a, decimal number) : base(a, "/", Number(number))
        {
        }
    }

    /// <summary>
    /// Деление "Divide(a, b[, alternate])": при пустом или нулевом делителе - alternate (или пусто).
    /// </summary>
    public class MdxDivide : MdxFunction
    {
        /// <summary>
        /// a / b со значением alternate при нулевом делителе.
        /// </summary>
        public MdxDivide(IMdxElement a, IMdxElement b, double? alternate = null)
            : base("Divide", a, b, alternate == null ? null : Number((decimal)alternate.Value))
        {
        }

        /// <summary>
        /// Деление мер.
        /// </summary>
        public MdxDivide(string measureA, string measureB, double? alternate = null)
            : this(new MdxMeasureElement(measureA), new MdxMeasureElement(measureB), alternate)
        {
        }
    }

    /// <summary>
    /// "Round(expression, digits)".
    /// </summary>
    public class MdxRound : MdxFunction
    {
        /// <summary>
        /// Округление до digits знаков.
        /// </summary>
        public MdxRound(IMdxElement value, int digits = 0) : base("Round", value, digits)
        {
        }
    }

    /// <summary>
    /// Число.
    /// </summary>
    public class MdxNumber : MdxElement
    {
        private readonly int _value;

        /// <summary>
        /// Целое число.
        /// </summary>
        public MdxNumber(int value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return Number(_value);
        }
    }

    /// <summary>
    /// "NULL".
    /// </summary>
    public class MdxNull : MdxElement
    {
        public override string ToString()
        {
            return "NULL";
        }
    }

    /// <summary>
    /// "IIf(condition, then, else)".
    /// </summary>
    public class MdxIif : MdxFunction
    {
        /// <summary>
        /// Условное выражение.
        /// </summary>
        public MdxIif(IMdxElement condition, IMdxElement then, IMdxElement otherwise) : base("IIf", condition, then, otherwise)
        {
        }
    }

    /// <summary>
    /// "IsEmpty(expression)".
    /// </summary>
    public class MdxIsEmpty : MdxFunction
    {
        /// <summary>
        /// Проверка на пустое значение.
        /// </summary>
        public MdxIsEmpty(IMdxElement value) : base("IsEmpty", value)
        {
        }
    }
}
