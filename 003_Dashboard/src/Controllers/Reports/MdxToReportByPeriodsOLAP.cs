/*
 * Describes an MDX query over periods for one measure by filling the hooks of the MdxQueryBuilder
 * base. It supplies two calculated members and columns that pair the period hierarchy and the
 * report date range with them. It also supplies optional rows from one or more dimensions and a
 * slicer built from group ids. Build lets the base assemble the query and then adds the filters
 * from the SubGroupParameter. DimensionForReport supplies the row dimensions by mapping grid field
 * names to cube hierarchy names.
 */
using Dashboard.Models.Kendo;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MdxElements;
using System.Collections.Generic;
using System.Linq;
using Dashboard.OLAP.Mdx;
using OLAP.Mdx.MesuareCreators;
using Dashboard.OLAP.DAL;
using ServicesExt;

namespace Dashboard.Controllers.Reports
{
	public class MdxToReportByPeriodsOLAP : MdxQueryBuilder
	{
		/// <summary>
		/// Name of the per-period calculated member. fieldAll is computed from it, and Columns
		/// refers to both names.
		/// </summary>
		const string FIELD_MEMBER = "field";
        const string FIELD_ALL_MEMBER = "fieldAll";

		SubGroupParameter _parameters;
		string _measure;     
		PeriodType _periodType;
        MdxRangeElement _reportDateRange;
        IMeasureCreator _measureCreator;
        IDimensionProvider _dimensionProvider;
        /// <summary>
        /// When set, the rows are cut to a single top member.
        /// </summary>
        bool _isTop;

        public MdxToReportByPeriodsOLAP(string measure, PeriodType periodType, SubGroupParameter parameter, IMeasureCreator measureCreator, IDimensionProvider dimensionProvider, bool isTop)
		{
            _isTop = isTop;
            _parameters = parameter;
            _measure = measure;
            _measureCreator = measureCreator;
            _periodType = periodType;
            _dimensionProvider = dimensionProvider;
		}

		public bool WithRows { get; set; }

		public override IMdxBuilder Build(IMdxBuilder builder)
		{
            base.Build(builder);

            var filters = _parameters.GetFilters();
            // The filters are added after the base has filled the builder, and the same builder
            // instance is returned.
            builder.AddFilters(filters);

			return builder;
		}

        protected override IEnumerable<IMdxElement> WithMembers
        {
            get
            {
                // field is yielded before fieldAll, which SummaryField builds from it.
                yield return Field();
                yield return SummaryField();
            }
        }

        protected override IEnumerable<IMdxElement> Columns
        {
            get
            {
                // The period hierarchy is paired with fieldAll, and the report date range with
                // field.
                yield return new TypedMdxElement(
                                new UnionMdxElement(
                                    new MdxHierarchy(PeriodTypeMesuareName),
                                    new MdxMeasureElement(FIELD_ALL_MEMBER)
                                ),
                                new UnionMdxElement(
                                    ReportDateRange(),
                                    new MdxMeasureElement (FIELD_MEMBER)
                                )
                            );
            }
        }

        protected override IEnumerable<IMdxElement> Rows
        {
            get
            {
                // When WithRows is false nothing is yielded, so no row axis is produced.
                if (WithRows)
                {
                    var mdxCollection = _dimensionProvider.GetDimension()
                                            .Select(el => new TypedMdxElement(new MdxHierarchy(el).Children()));

                    IMdxElement queryElement;

                    if (_isTop)
                    {
                        // Top mode keeps one member, taken from the non-empty rows measured
                        // against the same Columns.
                        queryElement = new MdxTopCountElement(new MdxNonempty(mdxCollection, Columns), 1);
                    }
                    else
                    {
                        queryElement = new MdxNonEmpty(mdxCollection);
                    }

                    yield return queryElement;
                }
            }
        }

		protected override IEnumerable<IMdxElement> Where
		{
			get
			{
                // Each group id becomes a member of its mapped hierarchy. With none, the base
                // slicer is used.
                if (_parameters.groupIds != null && _parameters.groupIds.Length>0)
                {
                    var injectionHierarchies = ServicesExt.InjectionHelper.Resolve<IHierarchiesMap>();

                    return _parameters.groupIds.Select(el =>
                    {
                         return new MdxHierarchy(injectionHierarchies.Map(el.field)).Value(el.value);
                    });                   
                }
                return base.Where;
            }
		}

        string PeriodTypeMesuareName
        {
            get { return Dashboard.OLAP.Mdx.RallerioMeasures.PeriodTypeMesuareName(_periodType); }
        }

        public MdxRangeElement ReportDateRange()
        {
            // Computed once and cached, so later changes to the parameter dates do not reach this
            // instance.
            if (_reportDateRange == null)
            {
                var beginDate = _parameters.BeginDate();
                var endDate = _parameters.EndDate();

                _reportDateRange = RallerioMdxHelper.MdxDateRange(PeriodTypeMesuareName, beginDate, endDate, _periodType);
            }

            return _reportDateRange;
        }

        IMdxElement SummaryField()
        {
            var reportDateRange = ReportDateRange(); 

            IMeasureCreator aggregateMeasureCreator;
            // isAverage switches the fieldAll aggregate over the report date range from a sum to
            // an average.
            if (_parameters.isAverage)
                aggregateMeasureCreator = new AggregateAvgCreator(reportDateRange);
            else
                aggregateMeasureCreator = new AggregateSumCreator(reportDateRange);

            return new MdxMember(FIELD_ALL_MEMBER, aggregateMeasureCreator.Create(FIELD_MEMBER));
        }

		IMdxElement Field()
		{
			return new MdxMember(FIELD_MEMBER, _measureCreator.Create(_measure));
        }
    }

    public class DimensionForReport : IDimensionProvider
    {
        readonly string[] _dimensions;
        public DimensionForReport(params string[] dimensions)
        {
            _dimensions = dimensions;
        }

        public string[] GetDimension()
        {
            // Returns a new array of mapped hierarchy names in the given order. No dimensions
            // gives an empty array and so no row sets.
            string[] dimentions = new string[_dimensions.Length];

            for (int i = 0; i < _dimensions.Length; i++)
            {
                var injectionSerw = ServicesExt.InjectionHelper.Resolve<Dashboard.OLAP.Mdx.IHierarchiesMap>();
                dimentions[i] = injectionSerw.Map(_dimensions[i]);
            }

            return dimentions;
        }
    }
}
