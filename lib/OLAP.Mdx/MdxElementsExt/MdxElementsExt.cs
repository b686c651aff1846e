using OLAP.Mdx.MdxElements;

namespace OLAP.Mdx.MdxElementsExt
{
    /// <summary>
    /// "Avg(set, [Measures].[measure])".
    /// </summary>
    public class MdxAvg : MdxFunction
    {
        /// <summary>
        /// Среднее меры по множеству.
        /// </summary>
        public MdxAvg(IMdxElement set, string measure) : base("Avg", Set(set), new MdxMeasureElement(measure))
        {
        }
    }

    /// <summary>
    /// "PeriodsToDate(level, member)".
    /// </summary>
    public class MdxPeriodsToDate : MdxFunction
    {
        /// <summary>
        /// Члены от начала периода уровня level до члена member.
        /// </summary>
        public MdxPeriodsToDate(MdxHierarchy level, IMdxElement member) : base("PeriodsToDate", level, member)
        {
        }
    }

    /// <summary>
    /// Именованное множество WITH: "SET [name] AS {set}".
    /// </summary>
    public class MdxSet : MdxWithElement
    {
        /// <summary>
        /// Множество set под именем name.
        /// </summary>
        public MdxSet(string name, IMdxElement set) : base("SET " + Bracket(name), Set(set))
        {
        }
    }

    /// <summary>
    /// "Generate(set1, set2)".
    /// </summary>
    public class MdxGenerateElement : MdxFunction
    {
        /// <summary>
        /// Объединение множеств generated, вычисленных для каждого кортежа set.
        /// </summary>
        public MdxGenerateElement(IMdxElement set, IMdxElement generated) : base("Generate", Set(set), Set(generated))
        {
        }
    }

    /// <summary>
    /// Произведение множеств "{a} * {b} * ...".
    /// </summary>
    public class MdxMultiplyElements : UnionMdxElement
    {
        /// <summary>
        /// Crossjoin множеств.
        /// </summary>
        public MdxMultiplyElements(params IMdxElement[] sets) : base(sets)
        {
        }
    }

    /// <summary>
    /// Округления.
    /// </summary>
    public static class Round
    {
        /// <summary>
        /// Мера, округлённая до 2 знаков.
        /// </summary>
        public static IMdxElement By2NextElement(string measure)
        {
            return new MdxRound(new MdxMeasureElement(measure), 2);
        }
    }

    /// <summary>
    /// Выражения календарного месяца.
    /// </summary>
    public static class Month
    {
        /// <summary>
        /// Мера, умноженная на число дней календарного месяца текущего дня:
        /// "([Measures].[m] * [Dates].[Календарная].CurrentMember.Parent.Children.Count)".
        /// </summary>
        public static IMdxElement DayCountMultiply(string measure)
        {
            return new MdxMultiply(new MdxMeasureElement(measure), new MdxText("[Dates].[Календарная].CurrentMember.Parent.Children.Count"));
        }
    }
}
