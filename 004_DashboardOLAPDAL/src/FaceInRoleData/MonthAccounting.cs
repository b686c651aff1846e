/*
 * Abstract base for month-based plan data. It holds the date range that the subclass's
 * InitBoundaryDatesForMonths computes from a date. The constructor calls that method only when a
 * date is given; otherwise both bounds stay at default DateTime values. Subclasses supply the
 * hierarchy name, the month measure, the calendar flag and the plans JSON. The helpers here build
 * a MySQL command with current and previous-year date parameters, read the connection string and
 * format one JSON record.
 */
using OLAP.Mdx;
using System;
using System.Collections.Generic;
using System.Configuration;
using NLog;
using MySqlConnector;
using OLAP.Mdx.MdxElements;
using OLAP.Mdx.Common;
using SystemExt;

namespace Dashboard.OLAP.DAL.FaceInRoleData
{
    public abstract class MonthAccounting
    {
        public abstract string HierarchyName { get; }
        public abstract string MonthMeasure { get; }
        protected DateTime _firstDayOfMonthRange;
        protected DateTime _lastDayOfMonthRange;
        protected readonly Logger _logger = LogManager.GetCurrentClassLogger();

        protected abstract void InitBoundaryDatesForMonths(DateTime date);

        protected MonthAccounting(DateTime? dateTime)
        {
            // The override runs from the base constructor, before the subclass constructor body.
            // It may therefore use only its argument and the range fields, not fields the subclass
            // sets in its own constructor.
            if (dateTime != null)
            {
                InitBoundaryDatesForMonths((DateTime)dateTime);
            }
        }

        public abstract string GetPlansJson(Dictionary<string, IEnumerable<string>> _filters = null);

        public DateTime FirstDayOfMonthRange { get { return _firstDayOfMonthRange; } }
        public DateTime LastDayOfMonthRange { get { return _lastDayOfMonthRange; } }

        protected MySqlCommand GetSqlCommand(string commandText)
        {
            var cmd = new MySqlCommand()
            {
                CommandType = System.Data.CommandType.Text,
                CommandText = commandText
            };
            var par = cmd.Parameters;

            // The previous-year bounds are the same range shifted back one year. All four values
            // are passed as strings made by DateToString.
            par.AddWithValue("@beginDatePrev", _firstDayOfMonthRange.AddYears(-1).DateToString());
            par.AddWithValue("@endDatePrev", _lastDayOfMonthRange.AddYears(-1).DateToString());
            par.AddWithValue("@beginDate", _firstDayOfMonthRange.DateToString());
            par.AddWithValue("@endDate", _lastDayOfMonthRange.DateToString());

            return cmd;
        }

        protected string GetConnectionString()
        {
            return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        }

        protected string GetRecord(string monthValue, double sumValue, double weightValue)
        {
            // Produces one object of the comma-joined list. The braces are doubled because
            // string.Format would otherwise read them as placeholders.
            return string.Format("{{\"period\":\"{0}\",\"sum\":\"{1}\",\"weight\":\"{2}\"}}", monthValue, sumValue, weightValue);
        }

        public abstract bool IsCalendar { get; }
    }
}
