/*
 * Runs MDX text through ADOMD and turns the resulting two-axis CellSet into JSON text built by
 * hand with a StringBuilder. Axis 0 supplies the column tuples and axis 1 the row tuples; every
 * output object uses the first member caption of its tuple, and cell values come from
 * CellSetExt.ToStringNumber. ToJson and ToJsonWithFooterRow emit grouped objects with field,
 * items, hasSubgroups, value, aggregates and level keys. ToJsonElementary emits flat objects keyed
 * by column caption. All three stop at MaxRowsCount rows and then append a RowCount object through
 * AddRowsCount when rows were cut.
 */
using Microsoft.AnalysisServices.AdomdClient;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using ServicesExt;
using OLAP.Mdx;

namespace Dashboard.OLAP.DAL
{
    public static class MdxExecutor
    {
        /// <summary>
        /// Upper bound on rows written by each JSON writer here. With 4500 row tuples only the
        /// first 4000 are written, followed by a RowCount object carrying 4500.
        /// </summary>
        public static readonly int MaxRowsCount = 4000;

        /// <summary>
        /// Opens a new connection for each call and disposes it when the using block ends, after
        /// ExecuteCellSet has returned. Connection or query failures surface as exceptions from the
        /// ADOMD client.
        /// </summary>
        public static CellSet RunMdx(string mdxQuery, string connectionString)
        {
            CellSet cellSet;
            using (var conn = new AdomdConnection(connectionString))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = mdxQuery;
                cellSet = cmd.ExecuteCellSet();
            }
            return cellSet;
        }


        public static string ToJson(CellSet cs, string field)
        {
            StringBuilder sb = new System.Text.StringBuilder();
            // Anything other than exactly two axes, columns and rows, yields an empty string
            // rather than an empty JSON array.
            if (cs.Axes.Count != 2)
            {
                return sb.ToString();
            }

            TupleCollection tuplesOnRows = cs.Axes[1].Set.Tuples;

            sb.Append("[");
            var rowsCount = tuplesOnRows.Count > MaxRowsCount ? MaxRowsCount : tuplesOnRows.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                sb.Append("{");
                sb.AppendFormat(@"""field"": ""{0}"",", field);
                sb.Append(@"""items"": [],");
                sb.Append(@"""hasSubgroups"":""true"",");
                sb.Append(@"""value"":""");
                var member0Caption = ReplaceSpecCharacters(tuplesOnRows[i].Members[0].Caption);
                sb.Append(member0Caption);
                sb.Append(@""",");
                sb.Append(@"""aggregates"":");
                sb.Append("{");
                // Writes "caption":{"sum":value} for each column; the doubled braces in the format
                // string produce literal braces.
                FillColumns(cs, sb, i, @":{{""sum"":{0}}}");
                sb.Append("},");
                sb.Append(@"""level"":0");
                sb.Append("}");
                // The separator is written only between rows, so the last object has no trailing
                // comma before the optional RowCount entry or the closing bracket.
                if (i < rowsCount - 1)
                {
                    sb.Append(",");
                }
            }
            AddRowsCount(rowsCount, tuplesOnRows, sb, field);
            sb.Append("]");

            return sb.ToString();
        }

        /// <summary>
        /// Writes the same row objects as ToJson, plus an optional "All" totals object built from
        /// csFooter, whose cells are looked up by column index with a null row argument.
        /// </summary>
        public static string ToJsonWithFooterRow(this CellSet cs, string field, CellSet csFooter)
        {
            StringBuilder sb = new StringBuilder();
            if (cs.Axes.Count != 2)
            {
                return sb.ToString();
            }

            TupleCollection tuplesOnRows = cs.Axes[1].Set.Tuples;

            sb.Append("[");
            var rowsCount = tuplesOnRows.Count > MaxRowsCount ? MaxRowsCount : tuplesOnRows.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                // WriteRowToJson always returns true, so the comma depends only on the row
                // position.
                if (WriteRowToJson(cs, field, sb, i) && i < rowsCount - 1)
                {
                    sb.Append(",");
                }
            }

            if (csFooter != null)
            {
                // A comma is needed only when row objects precede the footer; with zero row tuples
                // the array starts directly with the footer.
                if (tuplesOnRows.Count != 0)
                {
                    sb.Append(",");
                }
                WriteFooterRowToJson(csFooter, field, sb);
            }
            AddRowsCount(rowsCount, tuplesOnRows, sb, field);

            sb.Append("]");

            return sb.ToString();
        }

        /// <summary>
        /// rowsCount differs from the tuple count only when MaxRowsCount cut the output. In that
        /// case an extra object with value "RowCount" carries the full tuple count in valueValue.
        /// Its leading comma relies on rows having been written, which holds because truncation
        /// means rowsCount equals MaxRowsCount.
        /// </summary>
        private static void AddRowsCount(int rowsCount, TupleCollection tuplesOnRows, StringBuilder sb, string field)
        {
            if (rowsCount != tuplesOnRows.Count)
            {
                sb.Append(@",{""field"": """);
                sb.Append(field);
                sb.Append(@""",""items"": [],""hasSubgroups"":""false"",""value"":""RowCount"",""aggregates"":{}, ""valueValue"":");
                sb.Append(tuplesOnRows.Count);
                sb.Append("}");
            }
        }

        /// <summary>
        /// The row caption is escaped by ReplaceSpecCharacters, but column captions are written as
        /// they are.
        /// </summary>
        private static bool WriteRowToJson(CellSet cs, string field, StringBuilder sb, int row)
        {
            var member0Caption = ReplaceSpecCharacters(cs.Axes[1].Set.Tuples[row].Members[0].Caption);

            sb.Append("{");
            sb.AppendFormat(@"""field"": ""{0}"",", field);
            sb.Append(@"""items"": [],");
            sb.Append(@"""hasSubgroups"":""true"",");
            sb.Append(@"""value"":""");
            sb.Append(member0Caption);
            sb.Append(@""",");
            sb.Append(@"""aggregates"":");
            sb.Append("{");

            FillColumns(cs, sb, row, @":{{""sum"":{0}}}");

            sb.Append("},");
            sb.Append(@"""level"":0");
            sb.Append("}");
            return true;
        }

        /// <summary>
        /// Its aggregates loop matches FillColumns, except that the cell lookup passes null instead
        /// of a row index.
        /// </summary>
        private static void WriteFooterRowToJson(CellSet cs, string field, StringBuilder sb)
        {
            sb.Append("{");
            sb.AppendFormat(@"""field"": ""{0}"",", field);
            sb.Append(@"""items"": [],");
            sb.Append(@"""hasSubgroups"":""true"",");
            sb.Append(@"""value"":""");
            sb.Append(@"All");
            sb.Append(@""",");
            sb.Append(@"""aggregates"":");
            sb.Append("{");

            var columns = cs.Axes[0].Set.Tuples;
            for (int j = 0; j < columns.Count; j++)
            {
                sb.AppendFormat(@"""{0}""", columns[j].Members[0].Caption);
                string value = CellSetExt.ToStringNumber(cs, j, null);
                sb.AppendFormat(@":{{""sum"":{0}}}", value);
                if (j < columns.Count - 1)
                {
                    sb.Append(",");
                }
            }

            sb.Append("},");
            sb.Append(@"""level"":0");
            sb.Append("}");
        }

        /// <summary>
        /// Appends comma-separated "caption" plus format pairs for every column tuple at one row.
        /// The format needs a {0} placeholder for the cell text, and any literal braces must be
        /// doubled. No comma follows the last pair, and callers add the surrounding braces
        /// themselves.
        /// </summary>
        public static void FillColumns(CellSet cs, StringBuilder sb, int row, string format)
        {
            var columns = cs.Axes[0].Set.Tuples;
            for (int j = 0; j < columns.Count; j++)
            {
                sb.AppendFormat(@"""{0}""", columns[j].Members[0].Caption);
                string value = CellSetExt.ToStringNumber(cs, j, row);
                sb.AppendFormat(format, value);
                if (j < columns.Count - 1)
                {
                    sb.Append(",");
                }
            }
        }

        /// <summary>
        /// Each row becomes an object that maps fieldId to the row caption and has one property per
        /// column. With isSortByDate, the rows are reordered by the last ten characters of their
        /// captions before the MaxRowsCount cap is applied, so the cap keeps the first rows in
        /// sorted order.
        /// </summary>
        public static string ToJsonElementary(this CellSet cs, string fieldId, bool isSortByDate = true)
        {
            StringBuilder sb = new StringBuilder();
            if (cs.Axes.Count != 2)
            {
                return sb.ToString();
            }

            var columns = cs.Axes[0].Set.Tuples;
            var tuplesOnRows = cs.Axes[1].Set.Tuples;

            sb.Append("[");
            var tupleTs = new List<Tuple<int, string>>();
            for (int i = 0; i < tuplesOnRows.Count; i++)
            {
                string fullCaption = tuplesOnRows[i].Members[0].Caption;
                var captionLenght = fullCaption.Length;
                // With isSortByDate, every row caption must be at least ten characters long, or
                // Substring throws ArgumentOutOfRangeException.
                var member0Caption = isSortByDate ? fullCaption.Substring(captionLenght - 10, 10) : fullCaption; //date
                // Item1 keeps the original row index, so after sorting the caption and cell values
                // are still read from the same row.
                tupleTs.Add(new Tuple<int, string>(i, member0Caption));
            }

            if (isSortByDate)
            {
                // LINQ orderby sorts stably on the ten-character keys compared as strings. For
                // example, if row 0's key sorts after row 1's, tupleTs becomes [(1, key1), (0,
                // key0)] and row 1 is written first.
                tupleTs = (from t in tupleTs orderby t.Item2 select t).ToList();
            }

            var rowsCount = tuplesOnRows.Count > MaxRowsCount ? MaxRowsCount : tuplesOnRows.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                var j = tupleTs[i].Item1;
                sb.Append("{");
                sb.AppendFormat(@"""{0}"":""", fieldId);
                // Double quotes inside the caption become single quotes; unlike
                // ReplaceSpecCharacters, this leaves backslashes unchanged.
                sb.Append(tuplesOnRows[j].Members[0].Caption.Replace(@"""", "'"));
                sb.Append(@"""");
                for (int k = 0; k < columns.Count; k++)
                {
                    sb.Append(",");
                    // Dots in column captions become underscores in the property names.
                    sb.AppendFormat(@"""{0}""", columns[k].Members[0].Caption.Replace('.', '_'));
                    string value = CellSetExt.ToStringNumber(cs, k, j);
                    // The cell text is written without surrounding quotes.
                    sb.AppendFormat(@":{0}", value);
                }
                sb.Append("}");
                if (i < rowsCount - 1)
                {
                    sb.Append(",");
                }
            }
            AddRowsCount(rowsCount, tuplesOnRows, sb, fieldId);
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Escapes backslashes first and then double quotes, so the backslashes added for quotes
        /// aren't doubled again. For example, a"b\c becomes a\"b\\c.
        /// </summary>
        static string ReplaceSpecCharacters(string data)
        {
            return data.Replace(@"\", @"\\").Replace(@"""", @"\""");
        }
    }
}
