/*
 * Turns indicator and source names into CalculateData and CalculateDataByContacts rows by asking a
 * provider from SourceFabric for values and attaching the matching reference entities loaded from
 * the database. Both public methods return deferred sequences: CalculateSummary looks up its
 * provider at once, but each value is fetched only when the caller enumerates, which in Program
 * happens inside the DBProcessing insert loops.
 */
using Dashboard.ValidateCalculation.DataStructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.ValidateCalculation
{
    /// <summary>
    /// Класс отвечает за извлечение данных из разных источников
    /// </summary>
    public class IndicatorsValuesCalculator
    {
        private Dictionary<string, IndicatorData> _dictIndicator;
        private Dictionary<string, SourceData> _dictSource;
        public IEnumerable<string> IndicatorNames
        {
            get
            {
                return _dictIndicator.Keys;
            }
        }

        public IEnumerable<string> SourceNames
        {
            get
            {
                return _dictSource.Keys;
            }
        }

        public IndicatorsValuesCalculator(IEnumerable<IndicatorData> indicators, IEnumerable<SourceData> sources)
        {
            // ToDictionary throws ArgumentException if two indicators, or two sources, share a
            // name, so a duplicate in the reference tables stops construction.
            _dictIndicator = indicators.ToDictionary(el => el.name, el => el);
            _dictSource = sources.ToDictionary(el => el.name, el => el);
        }

        /// <summary>
        /// Получить массив данных по индиикаторам и источникам
        /// </summary>
        public IEnumerable<CalculateData> CalculateSummary(
            string[] indicators,
            string source,
            DateTime startDate)
        {
            var selector = GetSelector(source, startDate);

            // Enumerating the result twice calls the provider twice and stamps a new checkDate
            // each time.
            return indicators.Select(selector);
        }

        private Func<string, CalculateData> GetSelector(string source, DateTime startDate)
        {
            var sourceProvider = SourceFabric.GetSourceProvider(source);

            return indicator =>
                {
                    try
                    {
                        // Unknown indicator or source names fail here, per element, and the catch
                        // rethrows them with both names in the message, so the failing pair shows
                        // in the log.
                        var indicatorEntity = _dictIndicator[indicator];
                        var sourceEntity = _dictSource[source];
                        decimal value = sourceProvider.GetValue(indicator, startDate);
                        // checkDate is taken when this element is produced, so rows of one batch
                        // can carry slightly different times.
                        return new CalculateData
                        {
                            period = startDate,
                            checkDate = DateTime.Now,
                            tst_Indicators = indicatorEntity,
                            tst_Source = sourceEntity,
                            value = value
                        };
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("indicator = {0}, source = {1}, Exception = {2}", indicator, source, ex));
                    }

                };
        }

        /// <summary>
        /// Сравнить значения по контрагентам наприомер дата = 09.09.2014 источник = Факт
        /// 10 контрагент = 90;   11 контрагент = 90; 12 контрагент = 90. расчитать соответственно
        /// при этом мы вытаскиваем данные по дате и по источнику. во всех ли контрагентов есть данные и тд
        /// </summary>
        /// <param name="indicatorByContact">показатель</param>
        /// <param name="sources">список источников</param>
        /// <param name="startDate">дата старта</param>
        /// <returns></returns>
        public IEnumerable<CalculateDataByContacts> CalculateByContacts(string indicatorByContact ,string[] sources, DateTime startDate)
        {
            // This lookup runs immediately, so an unknown indicator throws before any source is
            // touched, whereas each source's provider and entity are looked up only when
            // enumeration reaches that source.
            var indicatorsEnt = _dictIndicator[indicatorByContact];

            return sources.SelectMany(source =>
            {
                var sourceProvider = SourceFabric.GetSourceProvider(source);
                var sourceEnt = _dictSource[source];
                Func<int, decimal, CalculateDataByContacts> selector = (id, value) => {
                    return new CalculateDataByContacts
                    {
                        period = startDate,
                        checkDate = DateTime.Now,
                        contact_id = id,
                        tst_Indicators = indicatorsEnt,
                        tst_Source = sourceEnt,
                        value = value
                    };
                };

                // The rows are exactly the (id, value) pairs TransformIndicatorPair yields, each
                // passed through the selector with id stored as contact_id.
                return sourceProvider.TransformIndicatorPair(indicatorByContact, startDate, selector);
                
            });
        }
    }
}
