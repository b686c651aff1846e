/*
 * Fetches an indicator's fact and plan values from the Dashboard cube and merges them into a
 * nested dictionary. Results have one row per child of a chosen hierarchy and, optionally, one
 * column per period. The dictionary is keyed first by row caption, then by "fact" or "plan" plus a
 * column index. GetPlanFacts drives the flow: for facts and then plans, it builds a query with
 * GetMdxQuery, runs it through MdxRunner, parses the cell set with the parser matching byPeriods,
 * and merges the result with AttachPlansFacts. The database context given to the constructor is
 * used only to look up measure names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Optimization;

using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MdxElements;
using Dashboard.DAL;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Models;
using Dashboard.Models.Kendo;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.Mdx;

using DashboardModels.Models.KPI;
using Microsoft.AnalysisServices.AdomdClient;
using ServicesExt;
using SystemExt;
using WebGrease.Css.Extensions;
using MdxHierarchy = OLAP.Mdx.MdxElements.MdxHierarchy;

namespace Dashboard.Controllers.Reports
{
    public class MdxToReportKSPlanFacts
    {
        /// <summary>
        /// Key prefixes for AttachPlansFacts. The column index is appended directly, giving keys
        /// such as "fact0", or a bare "fact" when results are not split by period.
        /// </summary>
        const string _plan = "plan";
        const string _fact = "fact";
        Dashboard.DB.DashboardDB _db;

        public static string Plan { get { return _plan; } }
        public static string Fact { get { return _fact; } }

        public MdxToReportKSPlanFacts(Dashboard.DB.DashboardDB db)
        {
            _db = db;
        }

        /// <summary>
        /// isFact picks the measure and isByPeriod picks the column layout. Rows is set afterwards
        /// from selectGroup, and the built MDX text is returned.
        /// </summary>
        public string GetMdxQuery(Range<DateTime> dateRange, int indicatorId, PeriodType periodType,
            KendoGroupFilter[] groupIds, KendoGroup selectGroup, bool isFact, bool isByPeriod)
        {
            var builder = GetMdxBuilder();
            var measure = new MdxMeasureElement(MeasureNameByIndicator(indicatorId, isFact));
            if (isByPeriod)
                BuilderMdxOlapByPeriod(dateRange, periodType, builder, measure, groupIds, isFact);
            else
                BuilderMdxOlapNotByPeriod(dateRange, periodType, builder, measure, groupIds, isFact);

            var select = new MdxHierarchy(InjectionHelper.Resolve<IHierarchiesMap>().Map(selectGroup.field)).Children();
            builder.Rows(new MdxNonEmpty(select));

            return builder.Build();
        }

        public IMdxBuilder GetMdxBuilder()
        {
            var builderFactory = InjectionHelper.Resolve<IMdxBuilderFactory>();
            var builder = builderFactory.Create();
            builder.Cube("Dashboard");

            return builder;
        }

        /// <summary>
        /// Facts and plans of one indicator come from different measures, both read from the same
        /// IndicatorsByPeriodRpt entry.
        /// </summary>
        public string MeasureNameByIndicator(int indicatorId, bool isFact)
        {
            if (isFact)
            {
                return _db.IndicatorsByPeriodRpt.ById(indicatorId).measureName;
            }
            return _db.IndicatorsByPeriodRpt.ById(indicatorId).measureNameFromPlans;
        }

        /// <summary>
        /// Each row and index gets both a plan and a fact entry, defaulting to "0", so rows
        /// returned by only one query still have both keys. The entry for type is then overwritten
        /// with the invariant-culture value. For example, fact row "A" at index 2 worth 5.5 yields
        /// plan2 "0" and fact2 "5.5" until the plan pass fills plan2. A repeated name and index
        /// keeps the last value.
        /// </summary>
        public void AttachPlansFacts(Dictionary<string, Dictionary<string, string>> planFactDictionary, IEnumerable<PlanFactDataInfo> values, String type)
        {
            values.ForEach(el =>
                {
                    if (!planFactDictionary.ContainsKey(el.Name))
                    {
                        planFactDictionary.Add(el.Name, new Dictionary<string, string>());
                    }
                    var valueDict = planFactDictionary[el.Name];

                    if (!valueDict.ContainsKey(Plan + el.dateIndex))
                    {
                        valueDict[Plan + el.dateIndex] = "0";
                    }

                    if (!valueDict.ContainsKey(Fact + el.dateIndex))
                    {
                        valueDict[Fact + el.dateIndex] = "0";
                    }

                    var key = type + el.dateIndex;

                    valueDict[key] = el.value.ToString(CultureInfo.InvariantCulture);
                });
        }

        public IEnumerable<PlanFactDataInfo> GetFactsFromOlap(string mdxQuery, bool byPeriods)
        {
            var cellSet = MdxRunner.Execute(mdxQuery);
            return ParseFromOlap(byPeriods, cellSet);
        }

        private IEnumerable<PlanFactDataInfo> ParseFromOlap(bool byPeriods, CellSet cs)
        {
            if (byPeriods)
                return ParseFirstByPeriods(cs);
            return ParseFirst(cs);
        }

        /// <summary>
        /// Walks rows, then columns. dateIndex is the column position, not a date, so fact and plan
        /// keys line up only while both queries return the same period columns. Name is the caption
        /// of the row tuple's first member.
        /// </summary>
        public IEnumerable<PlanFactDataInfo> ParseFirstByPeriods(CellSet cs)
        {
            TupleCollection firstAxis = cs.Axes[0].Set.Tuples;
            TupleCollection secondAxis = cs.Axes[1].Set.Tuples;
            var rowTuples = cs.Axes[1].Set.Tuples;
            var result = new List<PlanFactDataInfo>();

            for (int j = 0; j < secondAxis.Count; j++)
            {
                for (int i = 0; i < firstAxis.Count; i++)
                {
                    var item = new PlanFactDataInfo
                    {
                        dateIndex = i.ToString(),
                        value = cs.ToDecimal(i, j),
                        Name = rowTuples[j].Members[0].Caption
                    };
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// With the single measure column built by BuilderMdxOlapNotByPeriod, cell i belongs to row
        /// i. An empty dateIndex leaves the keys as a bare "plan" and "fact".
        /// </summary>
        public IEnumerable<PlanFactDataInfo> ParseFirst(CellSet cs)
        {
            var result = new List<PlanFactDataInfo>();
            var cellCount = cs.Cells.Count;
            var rowTuples = cs.Axes[1].Set.Tuples;
            for (int i = 0; i < cellCount; i++)
            {
                var item = new PlanFactDataInfo
                {
                    value = cs.ToDecimal(i),
                    dateIndex = "",
                    Name = rowTuples[i].Members[0].Caption
                };
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Adds one slicer member per filter, mapping its field to a hierarchy through
        /// IHierarchiesMap and selecting the member by value. Null or empty input gives an empty
        /// list.
        /// </summary>
        protected List<IMdxElement> GetWhere(KendoGroupFilter[] groupIds, bool isFact)
        {
            var whereArray = new List<IMdxElement>();
            if (groupIds != null && groupIds.Length > 0)
            {
                var hierarhyMap = InjectionHelper.Resolve<IHierarchiesMap>();
                groupIds.ToList().ForEach(el => whereArray.Add(new MdxHierarchy(hierarhyMap.Map(el.field)).Value(el.value)));
            }
            return whereArray;
        }

        /// <summary>
        /// Columns are the range of members of the period-type hierarchy from the start to the end
        /// value, combined with the measure. Dates restrict the query only through this range, so
        /// the slicer holds just the group filters.
        /// </summary>
        public void BuilderMdxOlapByPeriod(Range<DateTime> dateRange, PeriodType periodType, IMdxBuilder builder, MdxMeasureElement column,
            KendoGroupFilter[] groupIds, bool isFact)
        {
            string periodHier = RallerioMeasures.PeriodTypeMesuareName(periodType);
            string[] dateStart = DateMdxHelper.GetMdxDateValue[periodType](dateRange.StartValue);
            string[] dateEnd = DateMdxHelper.GetMdxDateValue[periodType](dateRange.EndValue);
            var range = new MdxRangeElement(new MdxHierarchy(periodHier).Value(dateStart), new MdxHierarchy(periodHier).Value(dateEnd));
            builder.Columns(new TypedMdxElement(new UnionMdxElement(range, column)));

            builder.Where(GetWhere(groupIds, isFact));
        }

        /// <summary>
        /// Without periods, the date range moves into the slicer beside the group filters, and the
        /// measure is the only column, giving one cell per row.
        /// </summary>
        public void BuilderMdxOlapNotByPeriod(Range<DateTime> dateRange, PeriodType periodType, IMdxBuilder builder, MdxMeasureElement column,
            KendoGroupFilter[] groupIds, bool isFact)
        {
            IMdxElement where = MdxHelper.GetWhereDateRange(dateRange);
            var wheres = GetWhere(groupIds, isFact);
            wheres.Add(where);
            builder.Where(wheres);

            builder.Columns(new TypedMdxElement(column));
        }

        /// <summary>
        /// Facts load before plans, but because AttachPlansFacts pre-fills both keys, the order
        /// does not change the result. The two queries differ only in their measure.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GetPlanFacts(DateTime beginDate, DateTime endDate, int indicator,
            KendoGroup selectGroup, KendoGroupFilter[] groupIds, PeriodType periodType, string indicatorMeasure, bool byPeriods)
        {
            var planFactDictionary = new Dictionary<string, Dictionary<string, string>>();

            var dateRange = new Range<DateTime>(beginDate, endDate);
            var mdxQuery = GetMdxQuery(dateRange, indicator, periodType, groupIds, selectGroup, true, byPeriods);

            var facts = GetFactsFromOlap(mdxQuery, byPeriods);
            AttachPlansFacts(planFactDictionary, facts, Fact);

            mdxQuery = GetMdxQuery(dateRange, indicator, periodType, groupIds, selectGroup, false, byPeriods);
            facts = GetFactsFromOlap(mdxQuery, byPeriods);
            AttachPlansFacts(planFactDictionary, facts, Plan);

            return planFactDictionary;
        }
    }
}
