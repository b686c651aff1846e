/*
 * Handles production-month accounting. The range is a block of three production months that holds
 * the date, and it reaches back to the previous block when the date is in the block's first month.
 * Plans come from the SalePlansForManager SQL for one employee. The returned rows are grouped by
 * period, and the sum and weight indicators are added up into one JSON record per period.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using System.Linq;
using System.Text;
using SystemExt;

namespace Dashboard.OLAP.DAL.FaceInRoleData
{
    public class ProdutionMonthAccounting : MonthAccounting
    {
        private int _employee_id;
        public override string HierarchyName { get { return @"Производственная"; } }
        public override string MonthMeasure { get { return "Pr Month"; } }

        public ProdutionMonthAccounting(int? employee_id, DateTime? date = null) : base(date)
        {
            if (employee_id.HasValue)
            {
                _employee_id = employee_id.Value;
            }
            else
            {
                _employee_id = -1;
            }
        }

        protected override void InitBoundaryDatesForMonths(DateTime date)
        {
            // The out arguments write straight into the inherited range fields.
            FindStartEndProductionMonthsRange(date, out _firstDayOfMonthRange, out _lastDayOfMonthRange);
            if (date.ProductionMonthNumber() == _firstDayOfMonthRange.ProductionMonthNumber())
            {
                // Three PrevProductionMonth steps followed by BeginProductionMonth move the start
                // back, so the range also covers the preceding block.
                _firstDayOfMonthRange = _firstDayOfMonthRange.PrevProductionMonth().PrevProductionMonth().PrevProductionMonth().BeginProductionMonth();
            }
        }

        //Если сразу вызвать NextProductionMonth с текущей датой, то будет ошибка, т.к. начало текущегопериода имеет ту же дату, что и конец предыдущего.
        //Чтобы это исправить, мы стартуем с начала года, т.к. это начало периода, и спокойно делам шаги до тех пор,
        //пока не перескочим за искомую дату.
        private void FindStartEndProductionMonthsRange(DateTime date, out DateTime firstDayOfMonthRange, out DateTime lastDayOfMonthRange)
        {
            // Starting at the first production month of the date's production year (early January
            // days still belong to the previous one), each step spans two production months past
            // the start. The loop stops at the first range that contains the day of the date,
            // its first and last days included. If no range matches
            // within cntMonths steps, the last computed range stays.
            int cntMonths = date.ProductionYear().CountOfProductionMonthsInYear(); // количество производственных месяцев в текущем году
            DateTime dFirstDayOfMonthRange = date.BeginProductionMonth().BeginYear(); // начало года
            firstDayOfMonthRange = dFirstDayOfMonthRange.BeginProductionMonth(); // начало первогомесяца
            if (firstDayOfMonthRange.Year != dFirstDayOfMonthRange.Year)
            {
                firstDayOfMonthRange = firstDayOfMonthRange.NextProductionMonth(); // если начало прошлого года, то сместимся на январь
            }
            lastDayOfMonthRange = firstDayOfMonthRange;

            // The loop runs at most as many times as there are production months in the year. Each
            // failed step starts the next block on the day after the previous block's end.
            for (int i = 0; i < cntMonths; i++)
            {
                lastDayOfMonthRange = firstDayOfMonthRange.NextProductionMonth().NextProductionMonth();
                lastDayOfMonthRange = lastDayOfMonthRange.EndProductionMonth();
                // Both ends are inclusive, and only the calendar day of the date is compared; its
                // time of day is ignored.
                if (date.Date <= lastDayOfMonthRange && date.Date >= firstDayOfMonthRange)
                {
                    break;
                }
                firstDayOfMonthRange = lastDayOfMonthRange.AddDays(1);
            }
        }

        public override string GetPlansJson(System.Collections.Generic.Dictionary<string, IEnumerable<string>> _filters = null)
        {
            try
            {
                var sqlCommand = Resource.SalePlansForManager;

                var cmd = new MySqlCommand()
                {
                    CommandType = System.Data.CommandType.Text,
                    CommandText = sqlCommand
                };

                // This method builds its own command instead of using GetSqlCommand. Here the
                // dates go in as DateTime values, not as strings.
                cmd.Parameters.AddWithValue("@beginDatePrev", _firstDayOfMonthRange.AddYears(-1));
                cmd.Parameters.AddWithValue("@endDatePrev", _lastDayOfMonthRange.AddYears(-1));
                cmd.Parameters.AddWithValue("@beginDate", _firstDayOfMonthRange);
                cmd.Parameters.AddWithValue("@endDate", _lastDayOfMonthRange);
                cmd.Parameters.AddWithValue("@employee_id", _employee_id);
                // The two indicator ids are sent to the query and are checked again below when
                // adding up the plan values.
                cmd.Parameters.AddWithValue("@sum_indicator", (int)Dashboard.OLAP.DAL.ByPeriodIndicators.sumPrice);
                cmd.Parameters.AddWithValue("@weigth_indicator", (int)Dashboard.OLAP.DAL.ByPeriodIndicators.weight);

                var connectionString = GetConnectionString();

                StringBuilder jsonString = new StringBuilder();
                using (var connection = new MySqlConnection(connectionString))
                {
                    cmd.Connection = connection;
                    connection.Open();

                    var reader = cmd.ExecuteReader();
                    // The loop walks rows that must arrive grouped by period. Trace for rows (P1,
                    // sum 10), (P1, weight 2), (P2, sum 5): P1 collects 10 and 2. When P2 arrives,
                    // the P1 record is written, the totals are reset and the comma is deferred.
                    // The end of the reader appends that comma and flushes P2, giving {P1},{P2}. A
                    // period that comes back after another period produces a second record.
                    string prevMonthValue = string.Empty;
                    string nextMonthValue = string.Empty;
                    double sumValue = 0;
                    double weightValue = 0;
                    int prevIndicatorID = -1;

                    bool needAppendRecord = false;
                    bool goForward = true;
                    while (goForward)
                    {
                        goForward = reader.Read();
                        // A comma owed by the record written in the previous pass is added here,
                        // before anything else is written.
                        if (needAppendRecord)
                        {
                            jsonString.Append(",");
                            needAppendRecord = false;
                        }
                        if (goForward)
                        {
                            // DateTime.Parse uses the current culture, and the time is dropped, so
                            // rows of the same day fall into one period.
                            nextMonthValue = DateTime.Parse(reader["period"].ToString()).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            // With no rows at all, nothing is written and the result is an empty
                            // string.
                            if (prevMonthValue != string.Empty)
                            {
                                jsonString.Append(GetRecord(prevMonthValue, sumValue, weightValue));
                            }
                            break;
                        }
                        if ((prevMonthValue != string.Empty) && (prevMonthValue != nextMonthValue))
                        {
                            needAppendRecord = true;
                        }
                        if (needAppendRecord)
                        {
                            jsonString.Append(GetRecord(prevMonthValue, sumValue, weightValue));
                            sumValue = 0;
                            weightValue = 0;
                            prevMonthValue = string.Empty;
                        }
                        if (goForward)
                        {
                            prevMonthValue = nextMonthValue;
                            // An unboxing cast: the column must hold a 32-bit integer, or it
                            // throws.
                            prevIndicatorID = (int)reader["indicator_id"];

                            double dblValue = Convert.ToDouble(reader["plan"]);
                            if (prevIndicatorID == (int)Dashboard.OLAP.DAL.ByPeriodIndicators.sumPrice)
                            {
                                sumValue += dblValue;
                            }
                            else if (prevIndicatorID == (int)Dashboard.OLAP.DAL.ByPeriodIndicators.weight)
                            {
                                weightValue += dblValue;
                            }
                        }
                    }
                }

                return jsonString.ToString();
            }
            catch (Exception e)
            {
                // The message carries the SQL resource text and the caught exception's full text.
                throw new Exception($"При выполнении запроса {Resource.SalePlansForManager} произошла ошибка {e}");
            }
        }


        public override bool IsCalendar => false;
    }
}
