/*
 * Builds the MDX text for the plans query on the "Dashboard" cube. The rows are the month members
 * of the requested range together with the same range one year earlier. The columns are two plan
 * measures. The caller's filters are added last. The builder comes from the IMdxBuilderFactory
 * that InjectionHelper resolves.
 */
using OLAP.Mdx;
using OLAP.Mdx.MdxElements;
using System;
using System.Collections.Generic;
using OLAP.Mdx.Common;
using ServicesExt;
using SystemExt;

namespace Dashboard.OLAP.DAL.FaceInRoleData
{
    public class MdxToSectionKSPlans
    {
        public string GetMdxQuery(DateTime beginDate, DateTime endDate, IEnumerable<TypedMdxElement> mdxFilters)
        {
            // The rows are the calendar months of both ends, so 15 Jan–30 Jun gives January–June,
            // and the previous-year range January–June of the year before.
            var bDate = beginDate.BeginOfMonth();
            var eDate = endDate.BeginOfMonth();
            var bPrevDate = beginDate.AddYears(-1).BeginOfMonth();
            var ePrevDate = endDate.AddYears(-1).BeginOfMonth();
            // Both date ranges go into one row element wrapped in MdxNonEmpty, so the current and
            // previous-year months come back on the same rows axis.
            var rows = new MdxNonEmpty(new TypedMdxElement(
                MdxHelper.GetDatesFaceDateRange(DateTimeExt.DateToString(bDate), DateTimeExt.DateToString(eDate)),
                MdxHelper.GetDatesFaceDateRange(DateTimeExt.DateToString(bPrevDate), DateTimeExt.DateToString(ePrevDate))
            ));
            var queryConfiguration = new MdxBuildConfiguration()
            {
                name = "reportKSPlansDataCalendar",
                queryBuild = Report,
                Rows = rows
            };
            return BuildQueryBody(queryConfiguration, mdxFilters);
        }

        /// <summary>
        /// The order matters: first apply the configuration, then add the filters, then call Build
        /// with no arguments to produce the text.
        /// </summary>
        private string BuildQueryBody(MdxBuildConfiguration queryConfiguration, IEnumerable<TypedMdxElement> mdxFilters)
        {
            IMdxBuilder mdxBuilder = GetMdxBuilder();
            mdxBuilder.Build(queryConfiguration);
            mdxBuilder.AddFilters(mdxFilters);
            return mdxBuilder.Build();
        }
        void Report(IMdxBuilder mdxBuilder)
        {
            // The listed order fixes the cell columns: sum at 0 and weight at 1.
            // CalendarMonthAccounting.ParseFromOlap reads them by that position.
            MdxMeasureElement[] columns = { "Ks Day Plan Sum Price", "Ks Day Plan Weight" };
            mdxBuilder.Columns(new TypedMdxElement(columns));
        }
        private IMdxBuilder GetMdxBuilder()
        {
            // A builder is obtained from the factory on each call. A resolution error reaches the
            // caller, and GetOLAPPlansJson wraps it.
            var mdxBuilder = InjectionHelper.Resolve<IMdxBuilderFactory>().Create();
            mdxBuilder.Cube("Dashboard");
            return mdxBuilder;
        }
    }
}
