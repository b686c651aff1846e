/*
 * Builds a sales heat map. One stored procedure returns the rows, and another returns per-period
 * delivery figures; subclasses swap both through the virtual SQL properties. SetColors groups the
 * figures by row id and period date and drops rows with no figures. For each remaining row, it
 * stores the period values, their total, and a color per period scaled between that row's own
 * minimum and maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using Dashboard.DB;
using Dashboard.DB.Models.Reports;
using LinqExtIn;

namespace Dashboard.BusinessLogic.Reports
{
    public class SaleReportMngr
    {
        private readonly DashboardDB dc;
        public SaleReportMngr(DashboardDB dc)
        {
            this.dc = dc;
        }

        /// <summary>
        /// The outer key is the row id. The inner key is "f" plus the group date as a short date
        /// string with dots turned into underscores, so its exact form follows the current culture.
        /// Type 0 picks Sum and any other type picks weight. Two figures with the same id and date
        /// throw.
        /// </summary>
        static Dictionary<int, Dictionary<string, decimal>> ToValuesDict(int type,IQueryable<DeliveryInfo> deliveriesInfo)
        {
            return ToDictionarySafe(deliveriesInfo
                .GroupBy(el => el.id),
                    el => el.Key,
                    gr => ToDictionarySafe(gr,
                    el => "f" + el.groupDate.ToShortDateString().Replace(".", "_"),
                    el => type==0?el.Sum:el.weight));
        }

        /// <summary>
        /// Adds items in order. Any failure inside Add or elementSelector, such as a duplicate or
        /// null key, is replaced by a new Exception whose message names the key.
        /// </summary>
        static Dictionary<T1, T2> ToDictionarySafe<T1, T2, E>(IEnumerable<E> gr, Func<E, T1> keySelector, Func<E, T2> elementSelector)
        {
            var dict = new Dictionary<T1, T2>();
            foreach (E item in gr)
            {
                T1 key = keySelector(item);
                try
                {
                    dict.Add(key, elementSelector(item));
                }
                catch (Exception)
                {
                    throw new Exception("Не удалось добавить ключ " + key);
                }
            }
            return dict;
        }

        public static ContactInfo[] SetColors(ContactInfo[] contactRowsDB,int type,IQueryable<DeliveryInfo> deliveriesInfo)
        {
            Dictionary<int, Dictionary<string, decimal>> valuesDict = ToValuesDict(type,deliveriesInfo);
            Dictionary<int,string> colorDict = GetColorDict();

            // Rows without delivery figures are removed from the returned array, not just left
            // uncolored.
            contactRowsDB = contactRowsDB.Where(el => valuesDict.ContainsKey(el.id)).ToArray();

            foreach (var el in contactRowsDB.Where(el => valuesDict.ContainsKey(el.id)))
            {
                Dictionary<string, decimal> daysSlae = valuesDict[el.id];

                decimal min = decimal.MaxValue;
                decimal max = decimal.MinValue;
                decimal sum = default(decimal);

                foreach (decimal val in daysSlae.Values)
                {
                    if (min > val)
                    {
                        min = val;
                    }
                    if (max < val)
                    {
                        max = val;
                    }

                    sum += val;
                }
                el.Sum = sum;

                // max now holds the range. A zero range, from equal values or a single period,
                // becomes 1, so the division cannot fail and every period maps to 0 percent.
                max -= min;
                max = max == decimal.Zero ? decimal.One : max;
                
                el.values = daysSlae;
                el.colors = new Dictionary<string, string>();

                foreach (KeyValuePair<string, decimal> day in daysSlae)
                {
                    // Example: min 10, max 50 and value 30 give range 40 and (30-10)/40*100 = 50,
                    // which picks threshold 50. The minimum gives 0 and the maximum gives 100.
                    decimal prozent = (day.Value - min) / max * 100;

                    // Takes the first threshold not below the percentage, in the ascending order
                    // the dictionary is built in. Since the percentage never exceeds 100, the last
                    // entry always matches.
                    string colorValue = colorDict.First(color => color.Key >= prozent).Value;

                    el.colors.Add(day.Key, colorValue);
                }
                
            }

            return contactRowsDB;
        }

        /// <summary>
        /// The period number is sent as a string. The SQL text comes from the overridable
        /// SaleInfoStoredProcedure.
        /// </summary>
        public IQueryable<DeliveryInfo> GetDeliveriesInfo(DateTime beginDate, DateTime endDate, int period)
        {
            return
                dc.Database.SqlQuery<DeliveryInfo>(SaleInfoStoredProcedure,
                                                   DataContextExt.GetSqlDateParametr(
                                                       "@beginDate", beginDate),
                                                   DataContextExt.GetSqlDateParametr("@endDate", endDate),
                                                   new MySqlParameter("@period",period.ToString())).
                        AsQueryable();
            
        }
        protected virtual string SaleInfoStoredProcedure
        {
            get { return "CALL dsh_ReportSaleContactsByPeriods(@beginDate, @endDate, @period)"; }
        }


        public IQueryable<ContactInfo> GetContactRow(DateTime beginDate, DateTime endDate)
        {
            return
                dc.Database.SqlQuery<ContactInfo>(GetEntityStoredProcedure,
                                                  DataContextExt.GetSqlDateParametr("@beginDate", beginDate),
                                                  DataContextExt.GetSqlDateParametr("@endDate", endDate)).
                    AsQueryable();
        }

        protected virtual string GetEntityStoredProcedure
        {
            get { return "CALL dsh_ReportContactsByPeriods(@beginDate, @endDate)"; }
        }

        /// <summary>
        /// Maps upper percentage bounds, in steps of 5 up to 100, to color strings. It is rebuilt
        /// on every SetColors call.
        /// </summary>
        static Dictionary<int, string> GetColorDict()
        {
            return new Dictionary<int, string>(){
                    {5,"#f8696b"},
                    {10,"#f8766d"},
                    {15,"#f98370"},
                    {20,"#fa9072"},
                    {25,"#fa9d75"},
                    {30,"#fbaa77"},
                    {35,"#fcb77a"},
                    {40,"#fcc47c"},
                    {45,"#fdd17f"},
                    {50,"#fede81"},
                    {55,"#f0e784"},
                    {60,"#e0e383"},
                    {65,"#d1de82"},
                    {70,"#c1da81"},
                    {75,"#b1d580"},
                    {80,"#a2d07f"},
                    {85,"#92cc7e"},
                    {90,"#83c77d"},
                    {95,"#73c37c"},
                    {100,"#63be7b"}
                       
                    };
        }

    }
}
