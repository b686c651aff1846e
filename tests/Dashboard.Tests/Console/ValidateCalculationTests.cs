/*
 * Seeds rows for one date in a MariaDB database, runs the validation console program as a child
 * mono process for that date, then reads back what it wrote to tst_CalculateData and
 * tst_CalculateDataByContacts and to a mail file. Run starts the process and returns its standard
 * output. Query opens a new connection from the ConnectionString setting on every call and returns
 * the rows it reads as object arrays. AddContact inserts a contact and returns its id. Each test
 * seeds its rows before Run, because the program reads them from the same database.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Dashboard.ValidateCalculation;
using MySqlConnector;
using Xunit;

namespace Dashboard.Tests.Console
{
    /// <summary>
    /// Программа проверки расчётов (006) запускается, как её запускают пользователи: mono Dashboard.ValidateCalculation.exe
    /// со своим App.config, на MariaDB (db/mariadb.sh start и load). Каждый прогон берёт свою дату и своих контрагентов.
    /// </summary>
    public class ValidateCalculationTests
    {
        /// <summary>
        /// The first test lists this folder before and after the run and takes the one new file as
        /// the mail the program sent.
        /// </summary>
        private const string MailFolder = "/tmp/dashboard-console/mail";

        /// <summary>
        /// Adds 0 to 4999 random days to a fixed start; xUnit makes a new instance for each test,
        /// so each test seeds and queries its own period.
        /// </summary>
        private readonly DateTime date = new DateTime(2040, 1, 1).AddDays(new Random().Next(5000));

        /// <summary>
        /// The assembly path comes from the Program type's CodeBase URI and is quoted so that a
        /// path with spaces stays one argument; arg is the date text.
        /// </summary>
        private static string Run(string arg)
        {
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", new Uri(typeof(Program).Assembly.CodeBase).LocalPath, arg))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            using (var process = Process.Start(start))
            {
                // Reading all of the output before WaitForExit keeps the child from blocking on a
                // full redirected pipe while the test waits for it to exit.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Runs any SQL, including several statements joined by semicolons, and returns the rows
        /// the reader reads; AddContact relies on those rows being the SELECT's.
        /// </summary>
        private static List<object[]> Query(string sql, params MySqlParameter[] parameters)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                var rows = new List<object[]>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        // GetValues fills the array with every column of the row, DBNull where a
                        // value is null.
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
                return rows;
            }
        }

        private int AddContact()
        {
            // The INSERT and the SELECT run on one connection in one command, so LAST_INSERT_ID
            // returns the id of this new contact; isReport is 1 here.
            return Convert.ToInt32(Query("INSERT INTO ent_Contacts (name, isReport) VALUES ('Проверка', 1); SELECT LAST_INSERT_ID()")[0][0]);
        }

        // Одна дата: отгрузки в обоих источниках расходятся; в tst_CalculateData - итог каждого источника,
        // по контрагентам - строки каждого, в письме - таблица с отклонением 1С - OLAP.
        [Fact]
        public void Main_ForDate_WritesEachSourcesTotalsAndMailsTheDifference()
        {
            // Two new contacts keep the per-contact rows apart from those of other runs.
            var first = AddContact();
            var second = AddContact();
            var period = new MySqlParameter("@period", date);
            // Source «Отчет 1С»: 1000.50 + 500 = 1500.50 rubles, 120.5 + 50 = 170.50 kg and two
            // contacts, which are the figures asserted below.
            Query("INSERT INTO rep_SumWeightByDay (contact_id, period, sum, planSum, weight, delCount, count) VALUES " +
                  "(@first, @period, 1000.50, 800, 120.5, 2, 1), (@second, @period, 500, 400, 50, 1, 1)",
                period, new MySqlParameter("@first", first), new MySqlParameter("@second", second));
            // OLAP side: one delivery, for the first contact only, worth 900 rubles and 100 kg, so
            // its totals are 900, 100 and one point. The detail row takes the delivery id from
            // LAST_INSERT_ID.
            Query("INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, date) VALUES (@period, @period, @first, @period); " +
                  "INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice, weight) VALUES (1, LAST_INSERT_ID(), 0, 0, 900, 100)",
                period, new MySqlParameter("@first", first));
            Directory.CreateDirectory(MailFolder);
            // Except then leaves only the file this run wrote; Single fails if there are none or
            // more than one.
            var mailsBefore = Directory.GetFiles(MailFolder);

            var output = Run(date.ToString("yyyy-MM-dd"));

            Assert.Contains("Проверка завершена", output);
            var totals = Query("SELECT s.Name, i.name, c.value FROM tst_CalculateData c JOIN tst_Source s ON s.id = c.source_id " +
                               "JOIN rpt_ByPeriods_Indicators i ON i.id = c.indicator_id WHERE c.period = @period", period)
                .ToDictionary(r => r[0] + "|" + r[1], r => (decimal)r[2]);
            // Keys are the source name and the indicator name joined by "|". ToDictionary throws
            // on a duplicate pair.
            Assert.Equal(18, totals.Count);
            Assert.Equal(1500.50m, totals["Отчет 1С|Отгрузка факт, руб"]);
            Assert.Equal(170.50m, totals["Отчет 1С|Отгрузка факт, кг"]);
            Assert.Equal(2m, totals["Отчет 1С|Количество сработавших точек, шт"]);
            Assert.Equal(900m, totals["OLAP|Отгрузка факт, руб"]);
            Assert.Equal(100m, totals["OLAP|Отгрузка факт, кг"]);
            Assert.Equal(1m, totals["OLAP|Количество сработавших точек, шт"]);
            // Indicator 2 carries the ruble shipments: source 1 holds the 1С values per contact
            // (1000.50 and 500), and source 6 holds OLAP's 900.
            var byContacts = Query("SELECT source_id, contact_id, value FROM tst_CalculateDataByContacts WHERE period = @period AND indicator_id = 2", period)
                .ToDictionary(r => r[0] + "|" + r[1], r => (decimal)r[2]);
            Assert.Equal(1000.50m, byContacts["1|" + first]);
            Assert.Equal(500m, byContacts["1|" + second]);
            Assert.Equal(900m, byContacts["6|" + first]);

            var mail = Directory.GetFiles(MailFolder).Except(mailsBefore).Single();
            // The body follows the first blank line and is base64 of UTF-8 HTML; a split count of
            // 2 keeps any later blank lines inside the body.
            var body = Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(mail).Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None)[1]));
            Assert.Contains("<th style='padding: 4px; word-wrap: break-word;'>Отклонение OLAP</th>", body);
            // string.Format uses the test's current culture, so the decimals must appear in the
            // mail formatted the same way.
            Assert.Contains(string.Format("Отгрузка факт, руб</td><td align='right' style='padding: 4px'>{0}</td>", 1500.50m), body);
            // 600.50 = 1500.50 − 900, the deviation of 1С from OLAP in the ruble row.
            Assert.Contains(string.Format("<td align='right' style='padding: 4px'>{0}</td></tr>", 600.50m), body);
        }

        // Отгрузки в источниках сходятся - строк контрагентов по ним нет; расходятся долг (в 1С его нет) и возвраты (OLAP
        // берёт и контрагента не для отчёта): по ним строки контрагентов - долг OLAP по контрагенту, возвраты 1С - сумма документов.
        [Fact]
        public void Main_ForDate_WritesContactRowsOnlyForDifferingIndicators()
        {
            var contact = AddContact();
            // isReport 0 makes this a contact that is not in the report; its return of 10 may
            // reach only OLAP.
            var other = Convert.ToInt32(Query("INSERT INTO ent_Contacts (name, isReport) VALUES ('Проверка', 0); SELECT LAST_INSERT_ID()")[0][0]);
            var period = new MySqlParameter("@period", date);
            // Shipments agree (900 rubles and 100 kg on both sides), so indicator 2 gets no
            // contact rows. The contact's returns are 50 + 70 = 120, and the debt of 300 is only
            // in ent_Debitore.
            Query("INSERT INTO rep_SumWeightByDay (contact_id, period, sum, weight, delCount, count) VALUES (@contact, @period, 900, 100, 1, 1); " +
                  "INSERT INTO ent_Delivery (dateOpen, dateClose, contact_id, date) VALUES (@period, @period, @contact, @period); " +
                  "INSERT INTO ent_DeliveryDetails (good_id, delivery_id, sumBeforeDiscount, sumAfterDiscount, sumPrice, weight) VALUES (1, LAST_INSERT_ID(), 0, 0, 900, 100); " +
                  "INSERT INTO ent_ReturnGoods (contact_id, date, sumAll) VALUES (@contact, @period, 50), (@contact, @period, 70), (@other, @period, 10); " +
                  "INSERT INTO ent_Debitore (`key`, contact_id, date, sumDebt) VALUES ('Проверка', @contact, @period, 300)",
                  period, new MySqlParameter("@contact", contact), new MySqlParameter("@other", other));

            Run(date.ToString("yyyy-MM-dd"));

            // The key joins indicator, source and contact, the first three columns.
            var byContacts = Query("SELECT indicator_id, source_id, contact_id, value FROM tst_CalculateDataByContacts WHERE period = @period", period)
                .ToDictionary(r => string.Join("|", r.Take(3)), r => (decimal)r[3]);
            Assert.DoesNotContain(byContacts.Keys, key => key.StartsWith("2|"));
            Assert.Equal(300m, byContacts["37|6|" + contact]);
            // 120 is the sum of the contact's two return documents, 50 + 70, and excludes the
            // other contact's 10.
            Assert.Equal(120m, byContacts["21|1|" + contact]);
        }

        // Дата, которую не разобрать: ошибка в журнале, проверки нет.
        [Fact]
        public void Main_WithBadDate_LogsErrorAndStops()
        {
            // Month 13 and day 45 cannot be parsed, so the program must report the error and stop.
            var output = Run("2040-13-45");

            Assert.Contains("Не удалось распарсить дату \"2040-13-45\"", output);
            Assert.DoesNotContain("Дата проверки", output);
        }
    }
}
