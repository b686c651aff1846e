/*
 * Reloads per-contact indicator figures for one date from MySQL report and document tables. Each
 * Set method pairs a query filtered on that date with a map from result column names to indicator
 * names. It passes both, plus the name of the column holding the contact id, to the inherited
 * FillValues. RecalculateData runs the five loads in a fixed order inside one try block, so a
 * failure stops the remaining loads.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using Dashboard.ValidateCalculation.DataStructure;
using LinqExtIn;

namespace Dashboard.ValidateCalculation.Sources
{
    
    class Source1C
        : BaseSource
    {

        /// <summary>
        /// Reads the daily sales report rows for the date and maps five of their columns to
        /// indicators in one pass.
        /// </summary>
        private void SetSalesData(DateTime date)
        {

            var dataDictionary = new Dictionary<string, string>
            {
                {"sum", "Отгрузка факт, руб"},
                {"planSum", "Себестоимость, руб"},
                {"weight", "Отгрузка факт, кг"},
                {"delCount", "Количество отгрузок, шт"},                
                {"count", "Количество сработавших точек, шт"}               
            };
            // The join with ent_Contacts keeps only contacts flagged isReport = 1, and the null
            // check drops rows without a contact, so such rows never reach FillValues.
            var command = new MySqlCommand(@"select rpt.* from 
                    rep_SumWeightByDay as rpt
					    join ent_Contacts as c
						    on rpt.contact_id = c.id_contact
                    where rpt.contact_id is not null
                        and c.isReport = 1
                        and period = @period")
            {
                CommandType = System.Data.CommandType.Text,
                Parameters = {
                               DataContextExt.GetSqlDateParametr("@period", date)
                         }
            };

            // The key column here is contact_id, while the debt tables below name it contactId, so
            // the name passed must match each table.
            FillValues(date, "contact_id", dataDictionary, command);
        }


        private void SetDebitData(DateTime date)
        {
            var dataDictionary = new Dictionary<string, string>
            {
                {"dolgEnd", "Задолженность, руб"}
            };
            // Unlike the sales and returns queries, there is no join to ent_Contacts here, so rows
            // are read for every contact the table holds for that period.
            var command = new MySqlCommand(@"select * from 
                    tst_DebitoreByContacts 
                    where period = @period")
            {
                CommandType = System.Data.CommandType.Text,
                Parameters = {
                               DataContextExt.GetSqlDateParametr("@period", date)
                         }
            };

            FillValues(date, "contactId", dataDictionary, command);
        }

        private void SetPastDueData(DateTime date)
        {
            var dataDictionary = new Dictionary<string, string>
            {
                {"overallDebt", "Просроченная задолженность, руб"},
                {"from8", "Просроченная задолженность от 8 дней, руб"}
            };
            var command = new MySqlCommand(@"select * from 
                    tst_PastDueAccountsByContacts 
                    where period = @period")
            {
                CommandType = System.Data.CommandType.Text,
                Parameters = {
                               DataContextExt.GetSqlDateParametr("@period", date)
                         }
            };

            FillValues(date, "contactId", dataDictionary, command);
        }


        private void SetReturnsSumData(DateTime date)
        {
            var dataDictionary = new Dictionary<string, string>
            {
                {"sumAll", "Возвраты, руб"}
            };
            // Sums come from return documents directly, not from a report table, so deleted
            // documents are excluded by rd.isDeleted = 0.
            var command = new MySqlCommand(@"select * 
                                        from ent_ReturnGoods rd
                                        join ent_Contacts c on rd.contact_id = c.id_contact
                                        where rd.isDeleted = 0
		                                      and c.isReport = 1
                                              and date = @period")
            {

                CommandType = System.Data.CommandType.Text,
                Parameters = {
                                DataContextExt.GetSqlDateParametr("@period", date)
                            }
            };

            FillValues(date, "contact_id", dataDictionary, command);
        }

        private void SetReturnsCountData(DateTime date)
        {
            var dataDictionary = new Dictionary<string, string>
            {
                {"count", "Количество возвратов"}
            };

            // Grouping by contact turns documents into counts: three undeleted returns for contact
            // 12 on the date yield one row with count 3 and contact_id 12, which FillValues reads
            // through the count key.
            var command = new MySqlCommand(@"SELECT 
		                                COUNT(id) AS [count]
		                                ,[contact_id]
                                        FROM [dbo].[ent_ReturnGoods] rd
                                        join ent_Contacts c on rd.contact_id = c.id_contact
                                        WHERE [date] = @period
                                               and rd.isDeleted = 0
                                               and c.isReport = 1
                                        GROUP BY [contact_id]")
            {
                CommandType = System.Data.CommandType.Text,
                Parameters = {
                                DataContextExt.GetSqlDateParametr("@period", date)
                            }
            };

            FillValues(date, "contact_id", dataDictionary, command);
        }


        /// <summary>
        /// Names of the indicators this source covers; a new array is built on each read, so a
        /// caller changing it does not affect later reads.
        /// </summary>
        protected override string[] Indicators
        {
            get
            {
                return new string[]
                {
                    "Отгрузка факт, руб",
                    "Отгрузка факт, кг",
                    "Количество отгрузок, шт",
                    "Количество сработавших точек, шт",                    
                    "Себестоимость, руб",
                    "Себестоимость (плановая), руб",
                    "Задолженность, руб",
                    "Просроченная задолженность, руб",
                    "Просроченная задолженность от 8 дней, руб",
                    "Количество возвратов",
                    "Возвраты, руб"
                };
            }
        }

        protected override void RecalculateData(DateTime date)
        {
            try
            {
                // The five loads share one try block: if SetDebitData throws, the past-due load
                // and both returns loads do not run for that date.
                SetSalesData(date);
                SetDebitData(date);
                SetPastDueData(date);
                SetReturnsSumData(date);
                SetReturnsCountData(date);
            }
            catch (Exception e)
            {

                // The exception is logged and swallowed, so the caller gets no error and
                // RecalculateData returns normally.
                Logger.Error("Непредвиденная ошибка в Source1C: {0}", e);
            }
        }
    }
}
