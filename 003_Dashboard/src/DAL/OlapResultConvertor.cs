using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Dashboard.OLAP.DAL;
using DashboardModels.Models.KPI;
using Microsoft.AnalysisServices.AdomdClient;
using NLog;

namespace Dashboard.DAL
{
    /// <summary>
    /// Предназначен для преобразования результатов, полученных из Olap в нужную структуру
    /// </summary>
    public class OlapResultConvertor
    {
        private static Logger logger = LogManager.GetLogger(typeof(OlapResultConvertor).Name);
        


        /// <summary>
        /// Преобразует результат запроса к Olap в список объектов SalesFactInfo
        /// </summary>
        /// <param name="cs">Результат запроса к Olap</param>
        /// <param name="captionToId">Соответствие строк из результата запроса captions полям id, 
        /// которые должны быть записаны в возвращаемый список объектов SalesFactInfo</param>
        /// <returns>Список объектов SalesFactInfo, соответствующих данным в CellSet</returns>
        public static List<SalesFactInfo> ToSalesFacts(CellSet cs, Dictionary<string, int> captionToId )
        {
            // Tuples on axis 0 are read in order, and the i-th cell from ToDecimal is paired with
            // the i-th tuple.
            var tupleCollection = cs.Axes[0].Set.Tuples;
            var res = new List<SalesFactInfo>();

            for (int i = 0; i < tupleCollection.Count; i++)
            {

                // Captions are lowercased, so keys in captionToId must also be lowercase to match.
                string caption = tupleCollection[i].Members[0].Caption.ToLower();

                int id;
                // Any caption with no mapping aborts the whole conversion instead of being
                // skipped.
                if (!captionToId.TryGetValue(caption, out id))
                    throw new Exception("Не найдено значение " + caption);

                var salesFact = new SalesFactInfo()
                {
                    id = id,
                    fact = cs.ToDecimal(i)
                };
                res.Add(salesFact);
                
            }
            return res ;
        }


        /// <summary>
        /// Преобразует результат запроса к Olap в список объектов PlanFactDataInfo.
        /// В запросе Olap по сотрудникам в оси 1 заносятся значения Id сотрудника
        /// </summary>
        /// <param name="cs">Результат запроса к Olap</param>
        /// <returns>Список объектов PlanFactDataInfo, соответствующих данным в CellSet</returns>
        public static IEnumerable<PlanFactDataInfo> ToSalesFactsByEmployee(CellSet cs)
        {
            // Employee tuples are read from axis 1, unlike ToSalesFacts, which reads axis 0.
            var tupleCollection = cs.Axes[1].Set.Tuples;
            var res = new List<PlanFactDataInfo>();

            for (int i = 0; i < tupleCollection.Count; i++)
            {
                int employeeId = 0;
                string caption = tupleCollection[i].Members[0].Caption;
                Regex regEmployeeId = new Regex("[0-9]+");
                // Only the first digit run is kept, so "Emp 42 (7)" gives 42; a caption with no
                // digits gives an empty string.
                caption = regEmployeeId.Match(caption).Value;
                // Rows whose id cannot be parsed, including digit runs too big for int, are logged
                // and skipped, so the output can be shorter than the tuple count.
                if (!int.TryParse(caption, out employeeId))
                {
                    logger.Error("Ошибка преобразования EmployeeId '{0}' к int", caption);
                    continue;
                }

                var salesFact = new PlanFactDataInfo()
                {
                    id = employeeId,
                    value = cs.ToDecimal(i)
                };
                res.Add(salesFact);
            }
            return res;
        }

        

    }
}
