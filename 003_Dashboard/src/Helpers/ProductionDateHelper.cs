/*
 * Reads production-calendar rows for one year from the database and turns them into labelled
 * periods for the calendar mode. Both public methods share the one connection field: each opens
 * it, reads every row for the year into tuples, closes the reader, groups the tuples and builds
 * one label per group, then closes the connection in finally. Errors are logged rather than
 * thrown, and the caller gets whatever list was built, which is empty when the failure came before
 * grouping.
 */
using ServicesExt;
using System;
using System.Collections.Generic;
using System.Configuration;
using MySqlConnector;
using System.Linq;
using NLog;

namespace Dashboard.Helpers
{
    /// <summary>
    /// Вспомогательный класс с данными о производственных датах
    /// </summary>
    public class ProductionDateName
    {
        /// <summary>
        /// Дата
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// Представление (Наименование)
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// Вспомогательный класс для вычисления производственных данных, которые используются в календарном режиме
    /// </summary>
    public class ProductionDateHelper
    {
        /// <summary>
        /// Created once per helper; each method opens it and closes it in finally, so it is closed
        /// between calls.
        /// </summary>
        private MySqlConnection _connectionDashboard;
        private Logger _logger;

        private readonly string _getProductionMonthsByYearQuery = "SELECT [date],monthNumberProd,weekNumberProd FROM ProductionDates WHERE yearProd= @YearProd";
        private readonly string _getProductionWeeksByYearQuery = "SELECT [date],weekNumberProd FROM ProductionDates WHERE yearProd= @YearProd";

        /// <summary>
        /// connectionStringName must match an entry in the configuration's connection strings; the
        /// connection is only created here, not opened.
        /// </summary>
        public ProductionDateHelper(string connectionStringName, Logger logger)
        {
            _connectionDashboard = new MySqlConnection(ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString);
            _logger = logger;
        }

        /// <summary>
        /// Производственные недели (исходя из производственного календаря)
        /// </summary>
        /// <param name="year"></param>
        /// <returns>List&lt;ProductionDateName&gt;</returns>
        public List<ProductionDateName> GetProductionWeeksByYear(int year)
        {
            var dataTemp = new List<Tuple<int, DateTime>>();
            var data = new List<ProductionDateName>();

            MySqlCommand command = new MySqlCommand(_getProductionWeeksByYearQuery, _connectionDashboard);
            command.Parameters.AddWithValue("@YearProd", year);

            try
            {
                _connectionDashboard.Open();
                var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Columns are cast directly, so a null or differently typed value throws and
                    // is handled by the catch below.
                    dataTemp.Add(new Tuple<int, DateTime>((int)reader["weekNumberProd"], (DateTime)reader["date"]));
                }

                reader.Close();

                // Groups keep the order in which each week number was first read.
                var grWeek = dataTemp.GroupBy(m => m.Item1);

                // Tuple comparison uses Item1 and then Item2, and Item1 is the same within a
                // group, so Min and Max give the earliest and latest dates of the week; for
                // example, week 5 with rows from 27.01 to 31.01 gives Date "27.01.yyyy" and Name
                // "5 (27.01 - 31.01)".
                data.AddRange(grWeek.Where(weekGroup => weekGroup.Any()).Select(weekGroup => new ProductionDateName
                {
                    Date = weekGroup.Min().Item2.ToString("dd.MM.yyyy"),
                    Name = weekGroup.Key + " (" + weekGroup.Min().Item2.ToString("dd.MM") + " - " + weekGroup.Max().Item2.ToString("dd.MM") + ")"
                }));
            }
            catch (Exception ex)
            {
                _logger.Error($"Ошибка при получении производственных месяцов дял {year} года - {ex.Message}");
            }
            finally
            {
                _connectionDashboard.Close();
            }

            return data;
        }

        /// <summary>
        /// Производственные месяцы
        /// </summary>
        /// <param name="year"></param>
        /// <returns>List&lt;ProductionDateName&gt;</returns>
        public List<ProductionDateName> GetProductionMonthsByYear(int year)
        {
            // Date comes first in the tuple so that Min and Max below order the rows by date.
            var dataTemp = new List<Tuple<DateTime, int, int>>();
            var data = new List<ProductionDateName>();

            MySqlCommand command = new MySqlCommand(_getProductionMonthsByYearQuery, _connectionDashboard);
            command.Parameters.AddWithValue("@YearProd", year);

            try
            {
                _connectionDashboard.Open();
                var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    //массив структур, для возможности групировки по месяцам
                    dataTemp.Add(new Tuple<DateTime,int,int>((DateTime)reader["date"], (int)reader["monthNumberProd"], (int)reader["weekNumberProd"]));
                }

                reader.Close();

                //группируем полученные данные по месяцам
                var grMonth = dataTemp.GroupBy(m => m.Item2);

                // Min and Max pick the earliest and latest dated rows of the month, and the label
                // shows their week numbers; for example, month 3 running from week 9 to week 13
                // gives Name "3 (9 - 13)" and Date equal to the month's first date.
                data.AddRange(grMonth.Where(monthGroup => monthGroup.Any()).Select(monthGroup => new ProductionDateName
                {
                    Date = monthGroup.Min().Item1.ToString("dd.MM.yyyy"),
                    Name = monthGroup.Key + " (" + monthGroup.Min().Item3 + " - " + monthGroup.Max().Item3 + ")"
                }));
            }
            catch (Exception ex)
            {
                _logger.Error($"Ошибка при получении производственных месяцов дял {year} года - {ex.Message}");
            }
            finally
            {
                _connectionDashboard.Close();
            }

            return data;
        }
    }
}
