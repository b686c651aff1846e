/*
 * Serves a test chart page and the JSON data behind it. GetData narrows a date to its calendar
 * month and loads that month's CalculateData rows grouped by period and then by indicator id. It
 * keeps only indicators flagged as test-report indicators and, for each, takes the source 1 value
 * minus the source 6 value. PeriodIndicatorsInJson then builds the chart's JSON by hand. Errors
 * lead to the Error view in Index and to a null response in GetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using Core.Web;
using SystemExt;

namespace Dashboard.Controllers.Reports
{
    public class TestDataChartController : BaseController
    {
        //
        // GET: /TestDataChart/

        public ActionResult Index()
        {
            try
            {
                // The widget size reaches the view through ViewBag.
                ViewBag.WidgetWidth = 800;
                ViewBag.WidgetHeight = 280;
                return View();
            }
            catch (Exception e)
            {
                logger.Error("При обращении к методу Index произошла ошибка " + e);
                return View("Error");
            }
        }

        /// <summary>
        /// Получить данные
        /// </summary>
        /// <param name="date"></param>
        [HttpPost]
        public string GetData(string date)
        {
            try
            {
                //Вычисляем начало и конец выбранного месяца
                var beginDate = date == null ?
                    DateTime.Now.BeginOfMonth() :
                    DateTimeExt.ParseJS(date).BeginOfMonth();
                
                // The period filter below includes both ends, so rows dated on beginDate or
                // endDate are kept.
                var endDate = beginDate.EndOfMonth();

                //выбираем из бд данные
                var values = db.CalculateData.Where(el => el.period >= beginDate && el.period <= endDate)
                    .GroupBy(el => el.period) //группируем по периодам
                    .ToDictionary(
                        el => el.Key,  //первый уровень: опредеяемый по периоду
                        el => el.GroupBy(e => e.indicator_id)   //второй уровень: опеределяемый показателем
                            .ToDictionary(
                            s => s.Key, //ключ - код показателя
                            s => s    //значение - коллекция показателей по контактам
                            ));

                // These ids decide which indicator groups get charted, and the names become the
                // JSON property names.
                var indicatorNames = db.IndicatorsByPeriodRpt.Where(i=>i.isTestReport)
                    .ToDictionary(e => e.id,
                            e => e.name);


                //заполняем результирующий дискретный массив значениями показателей
                var periodIndicators = new List<PeriodIndicatorsData>();
                // Each distinct period found in the month gives one entry, so periods with no rows
                // produce no entry at all.
                foreach (var dayValues in values)
                {
                    var periodIndicatorData = new PeriodIndicatorsData
                    {
                        Period = dayValues.Key,
                        IndicatorValues = new Dictionary<string, decimal>()
                    };
                    // Only test-report indicators are charted; rows of other indicators are skipped.
                    foreach (var iValues in dayValues.Value.Where(el => indicatorNames.ContainsKey(el.Key)))
                    {
      
                        // If either source row is missing, First throws, the empty catch swallows
                        // it, and the value stays 0. For example, source 1 = 10 and source 6 = 4
                        // give 6.
                        decimal value = 0;
                        //расчет кол-ва уникальных согласований 
                        try{
                            // When several rows share a source id, only the first in enumeration
                            // order counts.
                            var sourceOrg=iValues.Value.First(e => e.source_id == 6).value;
                            var sourceContact=iValues.Value.First(e => e.source_id == 1).value;	
                            value = sourceContact-sourceOrg;
                        }catch{
                            
                        }
                        // Two ids mapping to the same name on one day throw on Add.
                        periodIndicatorData.IndicatorValues.Add(indicatorNames[iValues.Key], value);
                    }
                    periodIndicators.Add(periodIndicatorData);
                }

                return PeriodIndicatorsInJson(periodIndicators);
            }
            catch (Exception e)
            {
                logger.WebError("При получении данных произошла ошибка: " + e);
                logger.WebError(String.Format("Входящие параметры periodType = {0}", date));
                // The raw date string is logged with the error so the failing request can be
                // reproduced.
                return null;
            }
        }
        #region Private Methods

        private static string PeriodIndicatorsInJson(IEnumerable<PeriodIndicatorsData> periodIndicators)
        {
            var result = new StringBuilder();
            // The output has the shape `[ { "testDataChart": [ {...}, ... ] } ]`. Each inner
            // object holds periodType as a yyyy-MM-dd day followed by one property per indicator
            // name.
            result.Append("[ { \"testDataChart\": ");
            result.Append("[");
            var pIndicatorsArray = periodIndicators.ToArray();
            if (pIndicatorsArray.Any())
            {
                foreach (var periodIndicator in pIndicatorsArray)
                {
                    result.Append("{ ");
                    result.AppendFormat("\"periodType\":\"{0}\", ", periodIndicator.Period.ToString("yyyy-MM-dd"));
                    // Values are wrapped in quotes, so the chart gets them as JSON strings.
                    // string.Format renders them with the current culture.
                    result.Append(string.Join(", ", periodIndicator.IndicatorValues.Select(e => string.Format("\"{0}\":\"{1}\"", e.Key, e.Value))));
                    result.Append(" }, ");
                }
                // This strips the trailing ", " after the last object. The Any() guard keeps an
                // empty list as "[]" instead of cutting into the opening text.
                result.Remove(result.Length - 2, 2);
            }
            result.Append("]");
            result.Append(" } ]");

            return result.ToString();
        }
        #endregion
    }
}
