/*
 * Handles calendar-month accounting. The constructor sets the range to the quarter that holds the
 * given date. When the date falls in the first month of its quarter, the range also takes in the
 * previous quarter. GetPlansJson turns the filters into MDX elements and builds the plans query
 * with MdxToSectionKSPlans. It runs that query on the "olap" connection and writes each result row
 * as a JSON object with period, sum and weight.
 */
using OLAP.Mdx;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using Microsoft.AnalysisServices.AdomdClient;
using OLAP.Mdx.MdxElements;
using OLAP.Mdx.Common;
using SystemExt;

namespace Dashboard.OLAP.DAL.FaceInRoleData
{
    public class CalendarMonthAccounting : MonthAccounting
    {
        public override string HierarchyName { get { return @"Календарная"; } }
        public override string MonthMeasure { get { return "Cal Month"; } }


        public CalendarMonthAccounting(DateTime? date) : base(date)
        {
        }

        /// <summary>
        /// Example, assuming the extensions use calendar quarters. A date in May gives 1 April
        /// through 30 June. A date in April matches its quarter's first month, so the start steps
        /// back one day to 31 March and then to that quarter's start: 1 January through 30 June.
        /// </summary>
        protected override void InitBoundaryDatesForMonths(DateTime date)
        {
            _firstDayOfMonthRange = date.GetFirstDayOfQuarter();
            if (date.Month == _firstDayOfMonthRange.Month)
            {
                _firstDayOfMonthRange = _firstDayOfMonthRange.AddDays(-1).GetFirstDayOfQuarter();
            }
            _lastDayOfMonthRange = date.GetLastDayOfQuarter();
        }
        public override string GetPlansJson(Dictionary<string, IEnumerable<string>> filters = null)
        {
            return GetOlapPlans(filters);
        }

        /// <summary>
        /// The subclass FirstHierarchyLevelMonthAccounting reuses this protected method after
        /// rewriting the region filter.
        /// </summary>
        protected string GetOlapPlans(IDictionary<string, IEnumerable<string>> filters)
        {
            var mdxFilters = filters.CreateMdxFilterBuilders();
            return GetOLAPPlansJson(mdxFilters);
        }

        private string GetOLAPPlansJson(IEnumerable<TypedMdxElement> mdxFilters)
        {
            string result = "";
            try
            {
                MdxToSectionKSPlans mdx = new MdxToSectionKSPlans();
                // The range fields must already be set by the constructor. If it got a null date,
                // they hold default DateTime values.
                string mdxQuery = mdx.GetMdxQuery(_firstDayOfMonthRange, _lastDayOfMonthRange, mdxFilters);
                string olapConnection = ConfigurationManager.ConnectionStrings["olap"].ConnectionString;
                CellSet cs = MdxExecutor.RunMdx(mdxQuery, olapConnection);
                result = ParseFromOlap(cs);
            }
            catch (Exception e)
            {
                // Any failure, including MDX building and connection lookup, is rethrown with the
                // original text in the message.
                throw new Exception($"При выполнении планов КС произошла ошибка {e}");
            }
            return result;
        }

        private string ParseFromOlap(CellSet cs)
        {
            // Axis 1 holds the rows. Cell column 0 is the sum and column 1 the weight, in the
            // order MdxToSectionKSPlans.Report lists its measures; reordering those measures swaps
            // these fields.
            TupleCollection tuplesOnRows = cs.Axes[1].Set.Tuples;
            StringBuilder stringBuilder = new StringBuilder();

            bool first = true;
            for (int iRowMembers = 0; iRowMembers < tuplesOnRows.Count; iRowMembers++)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    stringBuilder.Append(",");
                }
                // The first member's caption is used as the period without any change.
                string month = tuplesOnRows[iRowMembers].Members[0].Caption;
                decimal sumValue = cs.ToDecimal(0, iRowMembers);
                decimal weightValue = cs.ToDecimal(1, iRowMembers);
                // The objects are comma-joined without brackets, the same shape
                // MonthAccounting.GetRecord produces.
                stringBuilder.AppendFormat("{{\"period\":\"{0}\",\"sum\":\"{1}\",\"weight\":\"{2}\"}}", month, sumValue, weightValue);
            }
            return stringBuilder.ToString();
        }

        public override bool IsCalendar => true;
    }
}
