/*
 * Reads the indicator and source reference lists and deletes and inserts calculated rows for the
 * validation run, opening a new MySQL connection for every call and closing it when the using
 * block ends. The connection string is fixed at construction, either from the application
 * configuration or from the caller. Reads build their SQL inline, while deletes and inserts take
 * query text from the project resources and bind values as parameters. Program deletes both result
 * tables for a date before inserting into them, so a rerun for the same date replaces earlier rows
 * instead of adding to them. Errors raised inside a query's try block are rethrown as a plain
 * Exception whose message carries the method context and the full text of the original error.
 */
using Dashboard.ValidateCalculation.DataStructure;
using Dashboard.ValidateCalculation.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using MySqlConnector;

namespace Dashboard.ValidateCalculation
{
    public class DBProcessing
    {
        /// <summary>
        /// Set once by a constructor and never changed afterwards, so every method of one instance
        /// talks to the same database.
        /// </summary>
        private string _ConnectionString;
        public string ConnectionString{get{return _ConnectionString;}}
        public DBProcessing()
        {
            // Reads the entry named ConnectionString from the config file; if that entry is absent
            // the indexer yields null and this line throws a NullReferenceException.
            _ConnectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

        }

        public DBProcessing(string connectionString)
        {
            _ConnectionString = connectionString;
        }

        /// <summary>
        /// Получить список всех индикаторов из БД
        /// </summary>
        public IEnumerable<IndicatorData> GetIndicatorsFromDb()
        {
            List<IndicatorData> result = new List<IndicatorData>();

            using (var conn = new MySqlConnection(ConnectionString))
            {
                // Only indicators flagged isTestReport = 1 are loaded, so an indicator without
                // that flag fails Program's check of required indicator names.
                MySqlCommand command = new MySqlCommand(string.Format(@"SELECT *
                                    FROM [dbo].[rpt_ByPeriods_Indicators]
                                    WHERE isTestReport = 1"))
                {
                    CommandType = System.Data.CommandType.Text,
                    Connection = conn
                };

                // Opening sits outside the try, so a connection failure reaches the caller
                // unwrapped, while read errors are wrapped below.
                conn.Open();

                try
                {
                    var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // The casts demand an Int32 id and kategory_id and a string name; a NULL
                        // or differently typed column throws InvalidCastException, which the catch
                        // turns into the wrapped error, and no partial list is returned. The
                        // category gets only its id.
                        result.Add(new IndicatorData
                        {
                            id = (int)reader["id"],
                            name = (string)reader["name"],
                            tst_Kategory = new KategoryData { id = (int)reader["kategory_id"] }
                        });
                    }
                }
                catch (Exception ex)
                {
                    // The original exception is folded into the message through its ToString and
                    // is not attached as InnerException.
                    throw new Exception(string.Format("Ошибка получения данных из GetIndicatorsFromDb. Ошибка: {0}", ex));
                }
                
                
            }

            return result;
        }

        /// <summary>
        /// Получить список всех источников данных из БД
        /// </summary>
        public IEnumerable<SourceData> GetSourcesFromDb()
        {
            List<SourceData> result = new List<SourceData>();

            using (var conn = new MySqlConnection(ConnectionString))
            {
                // Every source row is loaded with id and name only; these names are later matched
                // against the sources listed in Program.GetUsedSources.
                MySqlCommand command = new MySqlCommand(string.Format(@"SELECT *
                                    FROM [dbo].[tst_Source]"))
                {
                    CommandType = System.Data.CommandType.Text,
                    Connection = conn
                };

                conn.Open();
                try
                {
                    var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        result.Add(new SourceData
                        {
                            id = (int)reader["id"],
                            name = (string)reader["name"],
                        });
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Ошибка получения данных из GetSourcesFromDb. Ошибка: {0}", ex));
                }
                
            }

            return result;
        }

        /// <summary>
        /// Удалить расчитанные данные для даты из таблицы CalculateData
        /// </summary>
        public void DeleteCalculateDataByDate(DateTime period)
        {
            using (var conn = new MySqlConnection(ConnectionString))
            {
                // The delete text comes from the project resources and is expected to use the
                // @period parameter bound below.
                var queryText = Resources.DeleteCalculateDataByDate;

                var commandDel = getSqlCommand(queryText, conn);

                commandDel.Parameters.AddWithValue("@period", period);

                conn.Open();
                
                try
                {
                    commandDel.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Ошибка удаления данных из CalculateData. Ошибка: {0}", ex));
                }
                
            }
        }
        
        /// <summary>
        /// Вставить расчитанные данные в таблицу CalculateData
        /// </summary>
        public void InsertCalculateData(IEnumerable<CalculateData> calculateData)
        {
            using (var conn = new MySqlConnection(ConnectionString))
            {
                var insertQuery = Resources.InsertCalculateData;

                // One connection serves the whole batch and each per-row command; there is no
                // transaction, so a failing row stops the loop with earlier rows already stored
                // and later ones never attempted.
                conn.Open();

                // calculateData may be a deferred LINQ sequence (CalculateSummary returns one), so
                // source values are actually fetched during this loop and their failures surface
                // inside this try.
                foreach (var el in calculateData)
                {
                    try
                    {
                        // A fresh command per element keeps parameters from piling up on one
                        // command across iterations.
                        var insertCommand = getSqlCommand(insertQuery, conn);
                        insertCommand.Parameters.AddWithValue("@checkDate", el.checkDate);
                        insertCommand.Parameters.AddWithValue("@period", el.period);
                        insertCommand.Parameters.AddWithValue("@source_id", el.tst_Source.id);
                        insertCommand.Parameters.AddWithValue("@value", el.value);
                        insertCommand.Parameters.AddWithValue("@indicator_id", el.tst_Indicators.id);

                        // The type is set explicitly because a null value gives nothing to infer
                        // from; CalculateData built by IndicatorsValuesCalculator never sets
                        // difference, so those rows store NULL.
                        var parameter = new MySqlParameter("@difference", MySqlDbType.Decimal);
                        if (el.difference.HasValue)
                        {
                            parameter.Value = el.difference;
                        }
                        else
                        {
                            parameter.Value = DBNull.Value;
                        }
                        insertCommand.Parameters.Add(parameter);

                        insertCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Ошибка вставки данных в CalculateData. Ошибка: {0}", ex));
                    }

                }

            }
        }

        /// <summary>
        /// Удалить расчитанные данные по контрагентам для даты из таблицы CalculateDataByContacts
        /// </summary>
        public void DeleteCalculateDataByContactsByDate(DateTime period)
        {
            using (var conn = new MySqlConnection(ConnectionString))
            {
                var queryText = Resources.DeleteCalculateDataByContactsByDate;

                var commandDel = getSqlCommand(queryText, conn);

                commandDel.Parameters.AddWithValue("@period", period);

                conn.Open();

                try
                {
                    commandDel.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Ошибка удаления данных из CalculateDataByContactsByDate. Ошибка: {0}", ex));
                }
            }
        }

        /// <summary>
        /// Вставка данных в таблицу CalculateDataByContacts
        /// </summary>
        public void InsertCalculateDataByContacts(IEnumerable<CalculateDataByContacts> calculateDataByContacts)
        {
            using (var conn = new MySqlConnection(ConnectionString))
            {
                var insertQuery = Resources.InsertCalculateDataByContacts;
                // Same batch pattern as InsertCalculateData, with contact_id added and no
                // difference column.
                conn.Open();

                foreach (var el in calculateDataByContacts)
                {
                    try
                    {
                        var insertCommand = getSqlCommand(insertQuery, conn);
                        insertCommand.Parameters.AddWithValue("@checkDate", el.checkDate);
                        insertCommand.Parameters.AddWithValue("@period", el.period);
                        insertCommand.Parameters.AddWithValue("@contact_id", el.contact_id);
                        insertCommand.Parameters.AddWithValue("@source_id", el.tst_Source.id);
                        insertCommand.Parameters.AddWithValue("@value", el.value);
                        insertCommand.Parameters.AddWithValue("@indicator_id", el.tst_Indicators.id);

                        insertCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Ошибка вставки данных в CalculateDataByContacts. Ошибка: {0}", ex));
                    }
                }

            }
        }

        /// <summary>
        /// Builds a text command bound to the given connection without opening it; callers open the
        /// connection themselves before executing.
        /// </summary>
        private MySqlCommand getSqlCommand(string queryText, MySqlConnection connection)
        {
            return new MySqlCommand(queryText)
            {
                CommandType = System.Data.CommandType.Text,
                Connection = connection
            };
        }
    }

}
