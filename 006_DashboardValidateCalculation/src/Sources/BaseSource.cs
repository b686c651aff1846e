/*
 * Supplies the caching and loading logic shared by every indicator source. GetValue creates an
 * IndicatorProvider for a date the first time that date is requested, seeds it with the subclass's
 * Indicators, and then calls RecalculateData. RecalculateData fills the provider through
 * FillValues, FillValuesJson or FillValuesMdx, and later requests for the same date reuse the
 * cached provider. The three fill methods fetch the provider already registered for the date, so
 * they only work during or after GetIndicatorProvider. Query failures are logged and not rethrown,
 * which leaves the provider holding only what it had already received.
 */
using Dashboard.OLAP.DAL;
using System;
using System.Collections.Generic;
using System.Configuration;
using MySqlConnector;
using NLog;
using OLAP.Mdx;

namespace Dashboard.ValidateCalculation.Sources
{
    abstract class BaseSource: ISource
    {
        public static Logger Logger = LogManager.GetLogger(typeof(Program).Name); 

        protected abstract string[] Indicators { get; }

        protected abstract void RecalculateData(DateTime date);

        public decimal GetValue(string indicator, DateTime date)
        {
            // Loads the date first if needed, then reads that indicator's entry from the
            // provider's summary.
            return GetIndicatorProvider(date).GetSummary()[indicator];
        }

        private IndicatorProvider GetIndicatorProvider(DateTime date)
        {
            IndicatorProvider valueProvider;
            if (ValuesByContacts.ContainsKey(date))
            {
                valueProvider = ValuesByContacts[date];
            }
            else
            {
                // The provider is stored before RecalculateData runs because the fill methods look
                // it up in ValuesByContacts by date; reversed, they would throw
                // KeyNotFoundException. If loading fails, the partly filled provider stays cached
                // and the date is not loaded again.
                ValuesByContacts[date] = valueProvider = new IndicatorProvider(Indicators);
                RecalculateData(date);
            }
            return valueProvider;
        }

        public IEnumerable<T> TransformIndicatorPair<T>(string indicator, DateTime date, Func<int, decimal, T> selector)
        {
            // Unlike GetValue this never loads data: the date must already have been requested
            // through GetValue, or the indexer throws KeyNotFoundException.
            return ValuesByContacts[date].Trasform(indicator, selector);
        }

        /// <summary>
        /// Keyed by the exact DateTime including time of day, so two values on the same day with
        /// different times get separate providers.
        /// </summary>
        public Dictionary<DateTime, IndicatorProvider> ValuesByContacts = new Dictionary<DateTime, IndicatorProvider>();

        public void FillValues(DateTime date, string keyField, Dictionary<string, string> fieldsNameMapping,
            MySqlCommand command)
        {
            var indicatorProvider = ValuesByContacts[date];

            using (var connection = new MySqlConnection(ConnectionString))
            {
                // Binds the caller's command to a new connection, which is disposed when the using
                // block ends.
                command.Connection = connection;

                connection.Open();

                try
                {
                    var reader = command.ExecuteReader();

                    indicatorProvider.SetIndicatorValuesFromReader(reader, keyField, fieldsNameMapping);
                }
                catch (Exception exception)
                {
                    // Only errors from executing and reading are caught here; a failure in Open is
                    // outside the try and propagates to the subclass's RecalculateData.
                    Logger.Error("Ошибка вызова хранимой процедуры \"{0}\". Ошибка: {1}", command.CommandText, exception);
                }
            }
        }

        public void FillValuesJson(DateTime date, string indicator, MySqlCommand command)
        {
            var indicatorProvider = ValuesByContacts[date];

            using (var connection = new MySqlConnection(ConnectionString))
            {
                command.Connection = connection;

                connection.Open();

                try
                {
                    var reader = command.ExecuteReader();
                    // Unlike FillValues, all rows are read into the single indicator passed in.
                    indicatorProvider.SetIndicatorValuesFromReaderWithJson(reader, indicator);
                }
                catch (Exception exception)
                {
                    Logger.Error("Ошибка вызова хранимой процедуры \"{0}\". Ошибка: {1}", command.CommandText, exception);
                }
            }
        }

        public void FillValuesMdx(DateTime date, string[] indicators, string mdxQuery)
        {
            var indicatorProvider = ValuesByContacts[date];
            
            try
            {
                // Uses ConnectionString, which a subclass may redirect; SourceReportOLAP points it
                // at the olap connection for MDX.
                var cellSet = MdxExecutor.RunMdx(mdxQuery, ConnectionString);

                indicatorProvider.SetIndicatorValuesFromMdx(cellSet, indicators);

            }
            catch (Exception exception)
            {
                Logger.Error("Ошибка вызова mdx запроса \"{0}\". Ошибка: {1}", mdxQuery, exception);
            }
        }

        protected virtual string ConnectionString
        {
            // Reads the entry named ConnectionString from the application config on every access.
            get { return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString; }
        }
    }
}
