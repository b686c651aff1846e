/*
 * Builds MDX queries for a bubble chart over the Dashboard cube, along with the period labels
 * shown with it. The constructor receives a JSON-bound BubbleParameter. GetBuilder first widens
 * its begin and end to whole periods through Period.GetStartOrEndTime. It then derives a
 * comparison range and sums the X, Y and Z measures over date ranges into three calculated
 * members, with one row per child of the hierarchy chosen by Label. Period.GetPeriod applies the
 * same widening to produce the label and the begin and end strings. GetGroupsBuilder is a separate
 * static query that lists the members of a named grouping.
 */
using Newtonsoft.Json;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MdxElements;
using Dashboard.DAL;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.Models.Kendo;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.Mdx;
using Linq.Kendo.Filters;
using SystemExt;
using ServicesExt;
using SystemExt.Collections;
using System;
using System.Collections.Generic;
using MdxHierarchy = OLAP.Mdx.MdxElements.MdxHierarchy;

namespace Dashboard.Controllers.Reports
{
    public class MdxToBubbleReports
    {
        BubbleParameter _parameters;

        public static readonly IDictionary<string, string> GroupsDictionary = new Dictionary<string, string>
        {
            { "Контакт", "Contact" }
        };

        public MdxToBubbleReports(BubbleParameter parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// Serialized period description: a display name, a "1"/"0" comparison flag, and the
        /// widened begin and end dates in dd.MM.yyyy form.
        /// </summary>
        public class Period
        {
            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "value")]
            public string Value { get; set; }

            [JsonProperty(PropertyName = "begin")]
            public string BeginDate { get; set; }

            [JsonProperty(PropertyName = "end")]
            public string EndDate { get; set; }

            static string FormatDatetimeString(DateTime date, string pattern)
            {
                return date.ToString(pattern).ToLower();
            }

            /// <summary>
            /// Label templates by period type. Week takes a week number and a "month year" string,
            /// Quarter and HalfYear take a number and a year, and the others take one preformatted
            /// date or year.
            /// </summary>
            static readonly Dictionary<PeriodType, string> _periodPatterns = new Dictionary<PeriodType, string>
            {
                { PeriodType.Days, "{0} г." },
                { PeriodType.Week, "{0}-я неделя {1} г." },
                { PeriodType.Month, "{0} г." },
                { PeriodType.Months, "{0} г." },
                { PeriodType.Quarter, "{0}-й квартал {1} г." },
                { PeriodType.HalfYear, "{0}-е полугодие {1} г." },
                { PeriodType.Year, "{0}-й г." },
            };

            /// <summary>
            /// Both ends are widened to whole periods first, so BeginDate and EndDate may lie
            /// outside the dates passed in. The label shows one period, or "first - last" when the
            /// end falls in a different unit or year than the start. For example, Month from
            /// mid-January to early March gives two month labels, while two dates in one March give
            /// one label. A type with no case leaves that part empty.
            /// </summary>
            public static Period GetPeriod(PeriodType periodType, DateTime startDate, DateTime endDate, bool lastYear = false)
            {
                var periodStr = "";

                startDate = GetStartOrEndTime(startDate, periodType);
                endDate = GetStartOrEndTime(endDate, periodType, false);

                switch (periodType)
                {
                    case PeriodType.Days:
                        periodStr = string.Format(_periodPatterns[PeriodType.Days], FormatDatetimeString(startDate, "d MMMM yyyy"));
                        if (startDate.DayOfYear != endDate.DayOfYear || startDate.Year != endDate.Year)
                        {
                            periodStr = string.Format(string.Format("{0} - {1}", periodStr, _periodPatterns[PeriodType.Days]), FormatDatetimeString(endDate, "d MMMM yyyy"));
                        }
                        break;
                    case PeriodType.Week:
                        // The label numbers the week within its month, but the range test compares
                        // week of year, so two different weeks of one month still produce a range.
                        periodStr = string.Format(_periodPatterns[PeriodType.Week], DateTimeExt.GetWeekOfMonth(startDate), FormatDatetimeString(startDate, "MMMM yyyy"));
                        if (DateTimeExt.GetWeekOfYear(startDate) != DateTimeExt.GetWeekOfYear(endDate) || startDate.Year != endDate.Year)
                        {
                            periodStr = string.Format(string.Format("{0} - {1}", periodStr, _periodPatterns[PeriodType.Week]), DateTimeExt.GetWeekOfMonth(endDate), FormatDatetimeString(endDate, "MMMM yyyy"));
                        }
                        break;
                    case PeriodType.Month:
                    case PeriodType.Months:
                        periodStr = string.Format(_periodPatterns[PeriodType.Month], FormatDatetimeString(startDate, "MMMM yyyy"));
                        if (startDate.Month != endDate.Month || startDate.Year != endDate.Year)
                        {
                            periodStr = string.Format(string.Format("{0} - {1}", periodStr, _periodPatterns[PeriodType.Month]), FormatDatetimeString(endDate, "MMMM yyyy"));
                        }
                        break;
                    case PeriodType.Quarter:
                        periodStr = string.Format(_periodPatterns[PeriodType.Quarter], DateTimeExt.GetQuarter(startDate), startDate.Year);
                        if (DateTimeExt.GetQuarter(startDate) != DateTimeExt.GetQuarter(endDate) || startDate.Year != endDate.Year)
                        {
                            periodStr = string.Format(string.Format("{0} - {1}", periodStr, _periodPatterns[PeriodType.Quarter]), DateTimeExt.GetQuarter(endDate), endDate.Year);
                        }
                        break;
                    case PeriodType.HalfYear:
                        periodStr = string.Format(_periodPatterns[PeriodType.HalfYear], DateTimeExt.GetHalfYear(startDate), startDate.Year);
                        if (DateTimeExt.GetHalfYear(startDate) != DateTimeExt.GetHalfYear(endDate) || startDate.Year != endDate.Year)
                        {
                            periodStr = string.Format(string.Format("{0} - {1}", periodStr, _periodPatterns[PeriodType.HalfYear]), DateTimeExt.GetHalfYear(endDate), endDate.Year);
                        }
                        break;
                    case PeriodType.Year:
                        periodStr = string.Format(_periodPatterns[PeriodType.Year], startDate.Year);
                        if (startDate.Year != endDate.Year)
                        {
                            periodStr = string.Format(string.Format("{0} - {1}", periodStr, _periodPatterns[PeriodType.Year]), endDate.Year);
                        }
                        break;
                }

                // The suffix names a comparison with the previous year when lastYear is set,
                // otherwise with the previous period; Value carries the same choice as "1" or "0".
                var str = string.Format("{0} (сравнение с пред. {1})", periodStr, lastYear ? "годом" : "периодом");
                return new Period
                {
                    Name = str,
                    Value = (lastYear ? 1 : 0).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    BeginDate = startDate.ToString("dd.MM.yyyy"),
                    EndDate = endDate.ToString("dd.MM.yyyy")
                };
            }

            /// <summary>
            /// Snaps a date to the first day (isBegin true) or the last day (false) of the period
            /// containing it. Days, and any type without a case, return the date unchanged,
            /// including its time of day.
            /// </summary>
            public static DateTime GetStartOrEndTime(DateTime date, PeriodType periodType, bool isBegin = true)
            {
                switch (periodType)
                {
                    case PeriodType.Week:
                        if (!isBegin)
                        {
                            var endWeekDate = DateTimeExt.EndWeek(date);
                            // Adding one millisecond and then subtracting a day turns an end value
                            // at the week's last millisecond into the start of the week's last
                            // day, matching the date-only ends built for half-years and years.
                            endWeekDate = endWeekDate.AddMilliseconds(1);
                            return endWeekDate.AddDays(-1);
                        }
                        return DateTimeExt.BeginWeek(date);
                    case PeriodType.Month:
                    case PeriodType.Months:

                        if (!isBegin)
                        {
                            var endOfMonth = DateTimeExt.EndOfMonth(date);
                            endOfMonth = endOfMonth.AddMilliseconds(1);
                            return endOfMonth.AddDays(-1);
                        }
                        return DateTimeExt.BeginOfMonth(date);
                    case PeriodType.Quarter:
                        if (!isBegin)
                        {
                            return DateTimeExt.EndQuarter(date);
                        }
                        return DateTimeExt.BeginQuarter(date);
                    case PeriodType.HalfYear:
                        if (!isBegin)
                        {
                            // Any half other than the first is treated as the second, running from
                            // July 1 to December 31; the first half runs from January 1 to June
                            // 30.
                            if (DateTimeExt.GetHalfYear(date) != 1)
                            {
                                return new DateTime(date.Year, 12, 31);
                            }
                            return new DateTime(date.Year, 6, 30);
                        }
                        if (DateTimeExt.GetHalfYear(date) != 1)
                        {
                            return new DateTime(date.Year, 7, 1);
                        }
                        return new DateTime(date.Year, 1, 1);
                    case PeriodType.Year:
                        if (!isBegin)
                        {
                            return new DateTime(date.Year, 12, 31);
                        }
                        return new DateTime(date.Year, 1, 1);
                    default:
                        return date;
                }
            }
        }

        /// <summary>
        /// Translates the Label keys of BubbleParameter into cube hierarchy names. GetBuilder
        /// indexes it directly, so an unknown Label throws KeyNotFoundException and a null one
        /// throws ArgumentNullException.
        /// </summary>
        private static readonly Dictionary<string, string> _groupsMap = new Dictionary<string, string>
        {
            { "Brand", "[Ent Goods].[Ent Brends - Name]" },
            { "Hierarchy1", "[Ent Contacts].[Ent FirstLevels - Name]" },
            { "Hierarchy2", "[Ent Contacts].[Ent SecondLevels - Name]" },
            { "Hierarchy3", "[Ent Contacts].[Ent ThirdLevels - Name]" },
            { "Nmk", "[Ent Goods].[Ent Group NMK - Name]" },
            { "SubGroupNmk", "[Ent Goods].[Ent Subgroup NMK - Name]" },
            { "Region", "[Ent Contacts].[Ent Regions - Name]" },
            { "MainManager", "[Ent Contacts].[Ent MainManagers - Name]" },
            { "Manager", "[Ent Contacts].[Ent Employe - Name]" },
            { "Contact", "[Ent Contacts].[Full Name]" },
            { "Bkg", "[Ent Goods].[Ent BKG - Name]" },
            { "Good", "[Ent Goods].[Good - Name]" },
            { "KindPacking", "[Ent Goods].[Ent Kind Packing - Name]" },
            { "Category", "[Ent Contacts].[Category - Name]" }
        };
        /// <summary>
        /// JSON request shape. x, y and z name the measures summed into the three bubble values,
        /// and label picks the row grouping. withCompare turns Y into a percent change, and
        /// lastYear chooses whether the comparison range is the previous year or the previous
        /// period.
        /// </summary>
        public class BubbleParameter
        {
            [JsonProperty(PropertyName = "periodType")]
            public PeriodType PeriodTypeType { get; set; }

            [JsonProperty("begin")]
            public string StartTime { get; set; }

            [JsonProperty("end")]
            public string EndTime { get; set; }

            [JsonProperty("lastYear")]
            public bool IsLastYear { get; set; }

            [JsonProperty("withCompare")]
            public bool WithCompare { get; set; }

            [JsonProperty(PropertyName = "x")]
            public string X { get; set; }

            [JsonProperty(PropertyName = "y")]
            public string Y {get; set;}
            [JsonProperty(PropertyName = "z")]
            public string Z {get; set;}

            [JsonProperty(PropertyName = "label")]
            public string Label { get; set; }

            [JsonProperty(PropertyName = "filter")]
            public Dictionary<string, IEnumerable<Filter>> Filter { get; set; }
        }

        /// <summary>
        /// Resolves the name through IHierarchiesMap rather than _groupsMap and returns a rows-only
        /// builder over the non-empty children; the caller builds it.
        /// </summary>
        public static IMdxBuilder GetGroupsBuilder(string name)
        {
            var hierarchiesMap = InjectionHelper.Resolve<IHierarchiesMap>();
            var builderFactory = InjectionHelper.Resolve<IMdxBuilderFactory>();

            return builderFactory.Create()
                .Cube("Dashboard")
                .Rows(new MdxNonEmptyJoined(new TypedMdxElement(new MdxHierarchy(hierarchiesMap.Map(name)).Children())));
        }

        /// <summary>
        /// Returns an unbuilt builder with members, axes and filters set. StartTime and EndTime
        /// must parse with ParseJS.
        /// </summary>
        public IMdxBuilder GetBuilder()
        {
            var start = _parameters.StartTime.ParseJS();
            var end = _parameters.EndTime.ParseJS();
            start = Period.GetStartOrEndTime(start, _parameters.PeriodTypeType);
            end = Period.GetStartOrEndTime(end, _parameters.PeriodTypeType, false);
            // Whole-year count for the last-year shift. Adding the span to 1 January of year 1
            // gives year 1 for any range under 365 days and year 2 for a 730-day range, so the
            // comparison moves back one or two years.
            var years = (new DateTime(1, 1, 1) + (end - start)).Year;
            // Previous-period mode compares as many whole periods (days for Days) as the range has,
            // ending the day before start: March is compared with February, 05.03–09.03 with
            // 28.02–04.03.
            var startCompare = start;
            if (_parameters.IsLastYear)
                startCompare = start.AddYears(-years);
            else
                for (var period = start; period <= end; period = Period.GetStartOrEndTime(period, _parameters.PeriodTypeType, false).AddDays(1))
                    startCompare = Period.GetStartOrEndTime(startCompare.AddDays(-1), _parameters.PeriodTypeType);
            // The previous-period range always ends the day before start, so it adjoins the
            // current range without overlapping it.
            var endCompare = _parameters.IsLastYear ? end.AddYears(-years) : start.AddDays(-1);
            // Shifting by whole years can land mid-period, because a week start moved back a year
            // is usually another weekday, so the comparison start is snapped back to the beginning
            // of its period.
            startCompare = Period.GetStartOrEndTime(startCompare, _parameters.PeriodTypeType);
            var xValue = new MdxRound(CreateMdxSum(start, end, _parameters.X));
            // With comparison, Y is (current - previous) / (previous / 100); for example, 120
            // against 100 gives 20 / 1 = 20. Without comparison, Y is the rounded sum, like X and
            // Z.
            var yValue = _parameters.WithCompare
                ? new MdxRound(new MdxDivide(new MdxSubtraction(CreateMdxSum(start, end, _parameters.Y), CreateMdxSum(startCompare, endCompare, _parameters.Y)),
                    new MdxDivideNumber(CreateMdxSum(startCompare, endCompare, _parameters.Y), 100m)))
                : new MdxRound(CreateMdxSum(start, end, _parameters.Y));

            var zValue = new MdxRound(CreateMdxSum(start, end, _parameters.Z));


            var builderFactory = InjectionHelper.Resolve<IMdxBuilderFactory>();

            // Columns are the three calculated members in x, y, z order, and there is one row per
            // non-empty child of the Label hierarchy.
            var builder = builderFactory.Create()
                .Cube("Dashboard")
                .With(new MdxMember("xValue", xValue),
                    new MdxMember("yValue", yValue),
                    new MdxMember("zValue", zValue))
                .Columns(new TypedMdxElement("xValue", "yValue", "zValue"))
                .Rows(new MdxNonEmpty(new TypedMdxElement(new MdxHierarchy(_groupsMap[_parameters.Label]).Children())));

            // Filters from the request's filter dictionary are resolved through a newly created
            // DashboardDB context and applied last.
            builder.AddFilters(FiltersGetter.GetFilters(DashboardDB.Create(), _parameters.Filter));

            return builder;
        }

        /// <summary>
        /// Sums a measure over the inclusive [Dates].[Date] range. Dates use the sortable "s" form,
        /// yyyy-MM-ddTHH:mm:ss, so any time of day on start or end becomes part of the member key.
        /// </summary>
        private static MdxSum CreateMdxSum(DateTime start, DateTime end, string measure)
        {
            return new MdxSum(new MdxRangeElement(new MdxHierarchy("[Dates].[Date]").Value(start.ToString("s")),
                new MdxHierarchy("[Dates].[Date]").Value(end.ToString("s"))), measure);
        }
    }
}
