/*
 * Turns MDX results into named JSON array fragments of the form "Title":[...]. StandardQuery runs
 * one query and writes one object per row: the period, optionally converted from a week number to
 * a date, followed by the cell columns. TotalQuery first runs a totals query and keys its values
 * by period caption. It then runs the detail query, whose rows carry a period, a column caption
 * and an id, and merges consecutive rows of the same period into one object that opens with a
 * Total entry.
 */
using Microsoft.AnalysisServices.AdomdClient;
using NLog;
using SystemExt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OLAP.Mdx.Common;

namespace Dashboard.OLAP.DAL.QueryHierarchy
{
    internal class StandardQuery : Query
    {
        public bool Week { get; set; }
        private Logger _logger = LogManager.GetLogger(typeof(StandardQuery).Name);

        public StandardQuery(string title, string body, bool week = false)
            : base(title, body)
        {
            Week = week;
            // Every instance logs its title and MDX body at Info level when it is constructed.
            _logger.Info($"Запрос {title} {body}");
        }

        /// <summary>
        /// When the cell set does not have exactly two axes, the array is empty: "\"Title\":[]".
        /// </summary>
        public override string GetResult(string olapConnection)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("\"" + QueryTitle + "\":[");
                CellSet cs = MdxExecutor.RunMdx(QueryBody, olapConnection);
                if (cs.Axes.Count != 2)
                {
                    return stringBuilder.Append("]").ToString();
                }
                TupleCollection tuplesOnRows = cs.Axes[1].Set.Tuples;
                FillRows(tuplesOnRows, cs, Week, stringBuilder);
                stringBuilder.Append("]");
                return stringBuilder.ToString();
            }
            catch (Exception e)
            {
                // The message carries the MDX text and the caught exception's full text.
                throw new Exception("При выполнении запроса " + QueryBody + " произошла ошибка " + e);
            }
        }

        // Заполнение строк
        private void FillRows(TupleCollection tuplesOnRows, CellSet cellSet, bool week, StringBuilder stringBuilder)
        {
            for (int row = 0; row < tuplesOnRows.Count; row++)
            {
                stringBuilder.Append("{");
                stringBuilder.Append("\"period\":\"");
                // Double quotes become apostrophes, so a caption cannot end the JSON string early.
                string periodValue = tuplesOnRows[row].Members[0].Caption.Replace("\"", "'");
                if (week)
                {
                    // In week mode the caption is taken as a week number and replaced by the date
                    // DateMdxHelper derives from it.
                    stringBuilder.Append(DateMdxHelper.GetDateByWeekNumber(periodValue).DateToString());
                }
                else
                {
                    stringBuilder.Append(periodValue);
                }
                stringBuilder.Append("\",");
                MdxExecutor.FillColumns(cellSet, stringBuilder, row, ":\"{0}\"");
                stringBuilder.Append("}");
                // A comma goes only between objects, never after the last one.
                if (row < tuplesOnRows.Count - 1)
                {
                    stringBuilder.Append(",");
                }
            }
        }
    }

    // Запрос с итоговым значением
    internal class TotalQuery : Query
    {
        public string TotalQueryBody { get; set; }

        public TotalQuery(string title, string totalQueryBody, string queryBody)
            : base(title, queryBody)
        {
            TotalQueryBody = totalQueryBody;
        }

        public override string GetResult(string olapConnection)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("\"" + QueryTitle + "\":[");
            Dictionary<string, string> totals = new Dictionary<string, string>();
            // Unlike StandardQuery, there is no try/catch or axis check here. Exceptions reach the
            // caller as thrown, and both cell sets must have a rows axis at index 1.
            CellSet execTotals = MdxExecutor.RunMdx(TotalQueryBody, olapConnection);
            TupleCollection tuplesOnRows = execTotals.Axes[1].Set.Tuples;
            for (int row = 0; row < tuplesOnRows.Count; row++)
            {
                string periodValue = tuplesOnRows[row].Members[0].Caption.Replace("\"", "'");
                // If two rows share a caption, the later value overwrites the earlier one.
                totals[periodValue] = execTotals.ToStringNumber(0, row);
            }
            var execCs = MdxExecutor.RunMdx(QueryBody, olapConnection);
            TupleCollection detailTuplesOnRows = execCs.Axes[1].Set.Tuples;
            FillRows(detailTuplesOnRows, execCs, totals, stringBuilder);
            stringBuilder.Append("]");
            return stringBuilder.ToString();
        }

        // Заполнение строк
        private void FillRows(TupleCollection tuplesOnRows, CellSet cs, Dictionary<string, string> totals, StringBuilder stringBuilder)
        {
            // Trace for rows (Jan, A, 1), (Jan, B, 2), (Feb, A, 3) gives
            // {"period":"Jan","Total":…,"A":…,"B":…},{"period":"Feb","Total":…,"A":…}. Detail rows
            // must be grouped by period, and zero rows leave "Title":[].
            string checkValue = "";
            for (int row = 0; row < tuplesOnRows.Count; row++)
            {
                string periodValue = tuplesOnRows[row].Members[0].Caption.Replace("\"", "'");

                if (checkValue != periodValue)
                {
                    if (checkValue != "")
                    {
                        stringBuilder.Append("},");
                    }
                    checkValue = periodValue;
                    stringBuilder.AppendFormat("{{\"period\":\"{0}\",", periodValue);
                    // A period missing from the totals query throws KeyNotFoundException.
                    stringBuilder.AppendFormat("\"Total\":{{\"sum\": \"{0}\",\"id\": \"0\"}}", totals[periodValue]);
                }
                // Each row tuple needs at least three members: period, column caption and id.
                string columnValue = tuplesOnRows[row].Members[1].Caption.Replace("\"", "'");
                string idValue = tuplesOnRows[row].Members[2].Caption.Replace("\"", "'");
                string value = cs.ToStringNumber(0, row);
                stringBuilder.AppendFormat(",\"{0}\":{{\"sum\": \"{1}\",\"id\": \"{2}\"}}", columnValue, value, idValue);
                // The final object is closed here. Earlier objects are closed when the next period
                // starts.
                if (row == (tuplesOnRows.Count - 1))
                {
                    stringBuilder.Append("}");
                }
            }
        }
    }
}
