using OLAP.Mdx.MdxElements;
using OLAP.Mdx.MdxElementsExt;

namespace OLAP.Mdx.MesuareCreators
{
    /// <summary>
    /// Выражение показателя по имени меры.
    /// </summary>
    public interface IMeasureCreator
    {
        /// <summary>
        /// Выражение для меры.
        /// </summary>
        IMdxElement Create(string measure);
    }

    /// <summary>
    /// Сама мера.
    /// </summary>
    public class MeasureCreator : IMeasureCreator
    {
        public IMdxElement Create(string measure)
        {
            return new MdxMeasureElement(measure);
        }
    }

    /// <summary>
    /// Прирост меры к предыдущему периоду иерархии периодов:
    /// "([Measures].[m] - ([h].CurrentMember.Lag(1), [Measures].[m]))".
    /// </summary>
    public class GrowthMeasureCreator : IMeasureCreator
    {
        private readonly MdxHierarchy _periodHierarchy;

        /// <summary>
        /// Прирост по иерархии периодов periodHierarchyName.
        /// </summary>
        public GrowthMeasureCreator(string periodHierarchyName)
        {
            _periodHierarchy = new MdxHierarchy(periodHierarchyName);
        }

        public IMdxElement Create(string measure)
        {
            var value = new MdxMeasureElement(measure);
            return new MdxSubtraction(value, new UnionMdxElement(_periodHierarchy.CurrentMember().Lag(1), value));
        }
    }

    /// <summary>
    /// Сумма меры по диапазону периодов.
    /// </summary>
    public class AggregateSumCreator : IMeasureCreator
    {
        private readonly MdxRangeElement _range;

        /// <summary>
        /// Сумма по диапазону range.
        /// </summary>
        public AggregateSumCreator(MdxRangeElement range)
        {
            _range = range;
        }

        public IMdxElement Create(string measure)
        {
            return new MdxSum(_range, measure);
        }
    }

    /// <summary>
    /// Среднее меры по диапазону периодов.
    /// </summary>
    public class AggregateAvgCreator : IMeasureCreator
    {
        private readonly MdxRangeElement _range;

        /// <summary>
        /// Среднее по диапазону range.
        /// </summary>
        public AggregateAvgCreator(MdxRangeElement range)
        {
            _range = range;
        }

        public IMdxElement Create(string measure)
        {
            return new MdxAvg(_range, measure);
        }
    }
}
