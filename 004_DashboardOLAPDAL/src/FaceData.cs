/*
 * Builds the dashboard's combined JSON by running several MDX queries against the "Dashboard" cube
 * and adding sales plans. The constructor fixes the reporting range from MonthAccounting, derives
 * the same range one year earlier, turns the raw filters into WHERE elements and creates the
 * GrossProfitSelector whose callbacks build two of the queries. Each Get* method fills an
 * MdxBuildConfiguration, and BuildQueryBody turns it into MDX text with the shared filters.
 * GetFaceData then runs the queries over the "olap" connection one after another and joins their
 * JSON fragments into a single object.
 */
using Dashboard.OLAP.Mdx;
using NLog;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using SystemExt;
using Dashboard.OLAP.DAL.QueryHierarchy;
using Dashboard.OLAP.DAL.SaleIndicatorsSelector;
using Dashboard.DB;

namespace Dashboard.OLAP.DAL
{
    public class FaceData
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read when the object is constructed. If no "olap" connection string is configured, the
        /// indexer returns null and construction fails with a NullReferenceException.
        /// </summary>
        private readonly string _olapConnection = ConfigurationManager.ConnectionStrings["olap"].ConnectionString;
        private readonly IMdxBuilderFactory _mdxBuilderFactory = InjectionHelper.Resolve<IMdxBuilderFactory>();
        string _databaseName = "Dashboard";
        private readonly FaceInRoleData.MonthAccounting _monthAccounting;
        /// <summary>
        /// The current reporting range, from MonthAccounting's first to last day of its month
        /// range; the dates of every query derive from it.
        /// </summary>
        private readonly Range<DateTime> _daysOfQuarter;
        /// <summary>
        /// The same range moved back one year with AddYears, which turns 29 February into 28
        /// February.
        /// </summary>
        private readonly Range<DateTime> _daysOfQuarterPrevYear;
        private Dictionary<string, IEnumerable<string>> _RawFilters;
        /// <summary>
        /// Null when no filter value produced an element, which AddFilters treats as no WHERE
        /// clause.
        /// </summary>
        private readonly IEnumerable<TypedMdxElement> _filters;
        /// <summary>
        /// JSON producers whose output follows the query results in GetFaceData.
        /// </summary>
        private readonly Func<string>[] getJsonMethods;
        private GrossProfitSelector _SaleIndicatorsSelector;
        private int? _DataPart;

        /// <summary>
        /// filters maps hierarchy aliases to member values and must not be null, because
        /// CreateMdxFilterBuilders enumerates it with LINQ. dataPart is passed on to the
        /// GrossProfitSelector.
        /// </summary>
        public FaceData(FaceInRoleData.MonthAccounting monthAccounting, Dictionary<string, IEnumerable<string>> filters, int? dataPart = null)
        {
            _monthAccounting = monthAccounting;
            _daysOfQuarter = new Range<DateTime>(_monthAccounting.FirstDayOfMonthRange, _monthAccounting.LastDayOfMonthRange);
            _daysOfQuarterPrevYear = new Range<DateTime>();
            _daysOfQuarterPrevYear.StartValue = _daysOfQuarter.StartValue.AddYears(-1);
            _daysOfQuarterPrevYear.EndValue = _daysOfQuarter.EndValue.AddYears(-1);
            _RawFilters = filters;
            _filters = MdxBuilderExt.CreateMdxFilterBuilders(filters);
            getJsonMethods = new Func<string>[]
            {
                GetPlansJson
            };
            _logger.Info($"FaceData: использование календарного месяца: {monthAccounting.IsCalendar}");
            _DataPart = dataPart;
            _SaleIndicatorsSelector = new GrossProfitSelector(_monthAccounting, monthAccounting.IsCalendar, dataPart);
        }

        /// <summary>
        /// The queries GetFaceData runs; each entry's JSON, then the plans, become properties of the
        /// single object.
        /// </summary>
        private Func<Query>[] QueryMethods()
        {
            return new Func<Query>[] { GetSaleIndicators, GetDebitore, GetReturnsByMonth, GetSalesDynamicData, GetGrossProfitDynamicData, GetSalesByWeek, GetReasonOfReturnsTotal };
        }

        public string GetFaceData()
        {
            // Select is lazy, so string.Join runs the queries one at a time in QueryMethods order
            // and then the plan producer. The fragments become comma-separated properties.
            return ToResutlJson(QueryMethods().Select(getQuery => getQuery().GetResult(_olapConnection)).Concat(getJsonMethods.Select(getJson => getJson())));
        }

        private static string ToResutlJson(IEnumerable<string> resultJsons)
        {
            var builder = new StringBuilder();
            builder.Append("[{");
            builder.Append(string.Join(",", resultJsons));
            // In a format string "}}" is an escaped brace, so this appends "}]". Fragments a and b
            // give [{a,b}], and no fragments give [{}].
            builder.AppendFormat("}}]");
            return builder.ToString();
        }

        /// <summary>
        /// The calendar months from the previous-year range's start month to the current range's
        /// end month.
        /// </summary>
        private MdxRangeElement FullDateRange()
        {
            var startDate = _daysOfQuarterPrevYear.StartValue.DateToString();
            var endDate = _daysOfQuarter.EndValue.BeginOfMonth().DateToString();
            return MdxHelper.GetDatesFaceDateRange(startDate, endDate);
        }

        /// <summary>
        /// Rows are the non-empty days of the current range only, each end passed through
        /// StartOfDay. The measures come from GrossProfitSelector.DebitoreByDays.
        /// </summary>
        private StandardQuery GetDebitore()
        {
            var paramDate = new MdxNonEmpty(
                                MdxHelper.GetDatesDateRange(_daysOfQuarter.StartValue.StartOfDay(), _daysOfQuarter.EndValue.StartOfDay()));

            Action<IMdxBuilder> queryBuilder = _SaleIndicatorsSelector.DebitoreByDays;
            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
            {
                name = "debitoreByDays",
                queryBuild = queryBuilder,
                Rows = paramDate
            };
            return ToStandardQuery(queryConfiguration);
        }

        /// <summary>
        /// Rows pair the current range with the previous-year range, current first;
        /// GetReasonOfReturnsTotal lists them in the opposite order.
        /// </summary>
        private StandardQuery GetSaleIndicators()
        {
            _logger.Debug("GetSaleIndicators IN");
            var paramDate = new TypedMdxElement(new IMdxElement[] {
                MdxHelper.GetDatesDateRange(_daysOfQuarter.StartValue.StartOfDay(),_daysOfQuarter.EndValue.StartOfDay()),
                MdxHelper.GetDatesDateRange(_daysOfQuarterPrevYear.StartValue.StartOfDay(),_daysOfQuarterPrevYear.EndValue.StartOfDay())
            });

            Action<IMdxBuilder> queryBuilder = _SaleIndicatorsSelector.ReportDays;
            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
            {
                name = "reportDaysDataProduction",
                queryBuild = queryBuilder,
                Rows = paramDate
            };
            return ToStandardQuery(queryConfiguration);
        }

        /// <summary>
        /// Same rows and callback as GetSaleIndicators, under a different query name.
        /// </summary>
        private StandardQuery GetSaleIndicatorsPart2()
        {
            var paramDate = new TypedMdxElement(new IMdxElement[] {
                MdxHelper.GetDatesDateRange(_daysOfQuarter.StartValue.StartOfDay(),_daysOfQuarter.EndValue.StartOfDay()),
                MdxHelper.GetDatesDateRange(_daysOfQuarterPrevYear.StartValue.StartOfDay(),_daysOfQuarterPrevYear.EndValue.StartOfDay())
            });

            Action<IMdxBuilder> queryBuilder = _SaleIndicatorsSelector.ReportDays;
            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
            {
                name = "reportDaysDataProductionPart2",
                queryBuild = queryBuilder,
                Rows = paramDate
            };
            return ToStandardQuery(queryConfiguration);
        }

        /// <summary>
        /// Rows span FullDateRange, as in GetSalesDynamicData and GetGrossProfitDynamicData, so the
        /// three series cover the same dates.
        /// </summary>
        private Query GetReturnsByMonth()
        {
            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
            {
                name = "returnsByMonthProduction",
                queryBuild = FaceQueries.ReturnsByMonth,
                Rows = FullDateRange()
            };
            return ToStandardQuery(queryConfiguration);
        }

        private StandardQuery GetSalesDynamicData()
        {
            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
            {
                name = "salesDynamicDataProduction",
                queryBuild = FaceQueries.SalesQuery,
                Rows = FullDateRange()
            };
            return ToStandardQuery(queryConfiguration);
        }

        private StandardQuery GetGrossProfitDynamicData()
        {
            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
            {
                name = "grossProfitDynamicDataProduction",
                queryBuild = FaceQueries.GrossProfitQuery,
                Rows = FullDateRange()
            };
            return ToStandardQuery(queryConfiguration);
        }

        /// <summary>
        /// Rows are Pr Week members, from the week value of the date three months before the range
        /// start to that of the range end. week = true is handed to StandardQuery.
        /// </summary>
        private StandardQuery GetSalesByWeek()
        {

            Func<DateTime, string[]> dateMdxHelper =
                DateMdxHelper.GetMdxDateValue[PeriodType.Week];

            var rows = new MdxRangeElement(
                                 new MdxHierarchy("[Dates].[Pr Week]").Value(dateMdxHelper(_daysOfQuarter.StartValue.AddMonths(-3))),
                                 new MdxHierarchy("[Dates].[Pr Week]").Value(dateMdxHelper(_daysOfQuarter.EndValue)));

            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
            {
                name = "salesByWeek",
                queryBuild = FaceQueries.SalesByWeekQ,
                Rows = rows,
                week = true
            };
            return ToStandardQuery(queryConfiguration);
        }

        private StandardQuery ToStandardQuery(MdxBuildConfiguration queryConfiguration)
        {
            var queryBody = BuildQueryBody(queryConfiguration);
            return new StandardQuery(queryConfiguration.name, queryBody, queryConfiguration.week);
        }

        /// <summary>
        /// Each call uses a fresh builder, so queries share no builder state. The callback runs
        /// first, then the rows are set, then the filters are added as WHERE unless _filters is
        /// null.
        /// </summary>
        private string BuildQueryBody(MdxBuildConfiguration queryConfiguration)
        {
            var builder = _mdxBuilderFactory
                .Create()
                .Cube(_databaseName);
            builder.Build(queryConfiguration);
            builder.AddFilters(_filters);
            return builder.Build();
        }

        /// <summary>
        /// The main query reads the sum column over both ranges. The Top5Set query from
        /// GetFaceReasonOfReturns goes with it as the TotalQuery's second query and is logged at
        /// Info level.
        /// </summary>
        private TotalQuery GetReasonOfReturnsTotal()
        {
            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
            {
                name = "reasonOfReturnsProduction",
                queryBuild = FaceQueries.ReasonReturnsTotal,
                Rows = new TypedMdxElement(new[]{
                        MdxHelper.GetDatesDateRange(_daysOfQuarterPrevYear.StartValue.StartOfDay(),_daysOfQuarterPrevYear.EndValue.StartOfDay()),
                        MdxHelper.GetDatesDateRange(_daysOfQuarter.StartValue.StartOfDay(),_daysOfQuarter.EndValue.StartOfDay())
                    }),
                week = false
            };
            string query = BuildQueryBody(queryConfiguration);
            string addQuery = GetFaceReasonOfReturns();
            _logger.Info(addQuery);

            return new TotalQuery(queryConfiguration.name, query, addQuery);
        }

        /// <summary>
        /// Rows name the Top5Set set that FaceQueries.ReasonReturns defines in WITH from the
        /// current range, so the rows and the set definition must keep the same name.
        /// </summary>
        private string GetFaceReasonOfReturns()
        {
            var dateRange = MdxHelper.GetDatesDateRange(_daysOfQuarter.StartValue.StartOfDay(), _daysOfQuarter.EndValue.StartOfDay());
            MdxBuildConfiguration queryConfiguration = new MdxBuildConfiguration()
             {
                 name = "ReasonOfReturnsTotal",
                 queryBuild = builder => FaceQueries.ReasonReturns(builder, dateRange),
                 Rows = new MdxSetName("Top5Set"),
                 week = false
             };
            return BuildQueryBody(queryConfiguration);
        }

        private string GetPlansJson()
        {
            var planData = _monthAccounting.GetPlansJson(_RawFilters);
            // Places the plan text inside a JSON array property, so "a,b" becomes
            // "salesPlansProduction":[a,b].
            return String.Format(@"""salesPlansProduction"":[{0}]", planData);
        }

        /// <summary>
        /// Uses none of this object's state and creates a new BasicMaterialFormat on each call.
        /// </summary>
        public string GetBasicMaterialsJson()
        {
            BasicMaterialFormat basicMaterials = new BasicMaterialFormat();
            return basicMaterials.GetBasicMaterialsJson();
        }
    }


}
