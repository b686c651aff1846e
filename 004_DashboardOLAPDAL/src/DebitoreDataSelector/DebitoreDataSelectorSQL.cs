/*
 * Fills the four quarter dates into the Debitore SQL text from the resources and runs it on the
 * MySQL database named "ConnectionString" in the configuration. Each returned row becomes one JSON
 * object with eleven fields. The objects are joined by commas, with no enclosing brackets, so the
 * caller must wrap the result to get an array. Any failure is rethrown as a new exception whose
 * message holds the full SQL text.
 */
using System;
using System.Text;
using MySqlConnector;
using System.Configuration;
using System.Data;
using SystemExt;

namespace Dashboard.OLAP.DAL.DebitoreDataSelector
{
    public class DebitoreDataSelectorSQL : IDebitoreDataSelector
    {
        public string GetDebitoreJson(DateTime firstDayOfQuarterPrevYear, DateTime lastDayOfQuarterPrevYear, DateTime firstDayOfQuarter, DateTime lastDayOfQuarter)
        {
            // The dates are put into the text by plain string replacement, not bound as
            // parameters. The resource must contain the exact markers @beginDatePrev@,
            // @endDatePrev@, @beginDate@ and @endDate@; a missing marker is simply left unfilled.
            string sqlCommand = Resource.Debitore
                .Replace("@beginDatePrev@", firstDayOfQuarterPrevYear.DateToString())
                .Replace("@endDatePrev@", lastDayOfQuarterPrevYear.DateToString())
                .Replace("@beginDate@", firstDayOfQuarter.DateToString())
                .Replace("@endDate@", lastDayOfQuarter.DateToString());
            try
            {
                StringBuilder jsonStringBuilder = new StringBuilder();
                // The flag puts a comma before every object except the first. With no rows the
                // method returns an empty string.
                bool first = true;
                MySqlCommand cmd = new MySqlCommand()
                {
                    CommandType = CommandType.Text,
                    CommandText = sqlCommand
                };
                string connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
                using (var connection = new MySqlConnection(connectionString))
                {
                    cmd.Connection = connection;
                    connection.Open();
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            jsonStringBuilder.Append(",");
                        }
                        // Every dot in the period text becomes a dash.
                        string period = reader["period"].ToString().Replace(".", "-");
                        var dolgEnd = reader["dolgEnd"];
                        var debitCoef = reader["debitCoef"];
                        var debitAverCoef = reader["debitAverCoef"];
                        var debitOverdue = reader["debitOverdue"];
                        var debitPercentOverdueToOverall = reader["debitPercentOverdueToOverall"];
                        var debitAverOverall = reader["debitAverOverall"];
                        var debitAverOverdue = reader["debitAverOverdue"];
                        var debitAverPercentOverdueToOverall = reader["debitAverPercentOverdueToOverall"];
                        var debitLess7 = reader["debitLess7"];
                        var debitFrom8 = reader["debitFrom8"];
                        // Every value, numbers included, is written inside quotes using its
                        // default string form. The braces are doubled because AppendFormat would
                        // otherwise read them as placeholders.
                        jsonStringBuilder.AppendFormat("{{\"period\":\"{0}\",\"dolgEnd\":\"{1}\",\"debitCoef\":\"{2}\",\"debitAverCoef\":\"{3}\",\"debitOverdue\":\"{4}\",\"debitPercentOverdueToOverall\":\"{5}\",\"debitAverOverall\":\"{6}\",\"debitAverOverdue\":\"{7}\",\"debitAverPercentOverdueToOverall\":\"{8}\",\"debitLess7\":\"{9}\",\"debitFrom8\":\"{10}\"}}",
                            period, dolgEnd, debitCoef, debitAverCoef, debitOverdue, debitPercentOverdueToOverall, debitAverOverall, debitAverOverdue, debitAverPercentOverdueToOverall, debitLess7, debitFrom8);
                    }
                }

                return jsonStringBuilder.ToString();
            }
            catch (Exception e)
            {
                // The message carries the SQL text and the caught exception's full text. The
                // caught exception is not attached as InnerException.
                throw new Exception("При выполнении запроса " + sqlCommand + " произошла ошибка " + e);
            }
        }
    }
}
