/*
 * Collects indicator values in one decimal row per integer key, such as a contact id, plus a
 * running total per indicator. The constructor's name order fixes each indicator's slot in every
 * row and in the total. Values come in from a MySQL reader, a JSON array in a reader's first cell
 * or an MDX cell set, and go out as per-indicator dictionaries, a lazy projection or the totals.
 */
using Dashboard.OLAP.DAL;
using Microsoft.AnalysisServices.AdomdClient;
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Linq;
using System.Web.Script.Serialization;

namespace Dashboard.ValidateCalculation
{
    public class ReportByPeriodRow
    {
        public int contact_id;
        public decimal numerator;
    }

    public class IndicatorProvider 
    {
        /// <summary>
        /// Every setter adds to these sums, so loading the same data twice into one instance
        /// doubles the totals.
        /// </summary>
        private decimal[] _summaryRow; //храним суммы в строке Итого
        /// <summary>
        /// Rows are created zero-filled by ValuesByKey on first use of a key.
        /// </summary>
        public Dictionary<int, decimal[]> Values = new Dictionary<int,decimal[]>();
        private Dictionary<string,int> _indicatorIndexes = new Dictionary<string,int>();

        public IndicatorProvider(string[] indicatorNames)
        {
            InitIndicatorOrder(indicatorNames);
        }

        private void InitIndicatorOrder(string[] indicatorNames)
        {
            for (int i = 0; i < indicatorNames.Length; i++)
            {
                // A repeated name throws from Dictionary.Add. Names {A, B, C} give slots A=0, B=1,
                // C=2 and a totals array of length 3.
                _indicatorIndexes.Add(indicatorNames[i], i);
            }
            _summaryRow = new decimal[indicatorNames.Length];
        }

        public Dictionary<int, decimal> GetIndicatorValues(string indicator)
        {
            // A name not given to the constructor throws KeyNotFoundException; the returned
            // dictionary is a separate snapshot of one slot.
            var indicatorIndex = _indicatorIndexes[indicator];
            return Values.ToDictionary(el => el.Key, el => el.Value[indicatorIndex]);
        }

        public IEnumerable<T> Trasform<T>(string indicator, Func<int, decimal, T> selector)
        {
            // Select is deferred, so the selector runs only when the caller enumerates and sees
            // Values as it is at that moment.
            var indicatorIndex = _indicatorIndexes[indicator];
            return Values.Select(row => selector(row.Key, row.Value[indicatorIndex]));
        }

        public Dictionary<string, decimal> GetSummary()
        {
            return _indicatorIndexes.ToDictionary(el => el.Key, el => _summaryRow[el.Value]);
        }

        public void SetIndicatorValuesFromReader(MySqlDataReader reader, string keyField, Dictionary<string, string> fields)
        {
             while (reader.Read())
             {
                 // Both key and value are parsed from text, so a NULL cell throws FormatException.
                 // With fields mapping column s to B, rows (10, 5) and (10, 3) leave Values[10][1]
                 // = 8 and the B total at 8.
                 int key = int.Parse(reader[keyField].ToString());
                 var target = ValuesByKey(key);
                 foreach (var field in fields)
                 {
                     int index = _indicatorIndexes[field.Value];
                     decimal currentValue = decimal.Parse(reader[field.Key].ToString());
                     // Several rows of one key (e.g. return documents of a contact) add up.
                     target[index] += currentValue;
                     _summaryRow[index] += currentValue;
                 }
             }
        }

        public void SetIndicatorValuesFromReaderWithJson(MySqlDataReader reader, string indicator)
        {
            if (!reader.Read())
            {
                return;
            }

            // Only the first cell of the first row is read.
            string json = reader[0].ToString();
            var jsSerializer = new JavaScriptSerializer();
            var set = jsSerializer.Deserialize<ReportByPeriodRow[]>(json);
            if (set == null)
            {
                throw new Exception("Храника вернула null вместо json");
            }
            int indicatorIndex = _indicatorIndexes[indicator];
            foreach (var row in set)
            {
                // A repeated contact_id adds up, as in the total.
                ValuesByKey(row.contact_id)[indicatorIndex] += row.numerator;
                _summaryRow[indicatorIndex] += row.numerator;
            }
        }

        public void SetIndicatorValuesFromMdx(CellSet cs, string[] indicators)
        {
            if (cs.Axes.Count != 2)
            {
                return;
            }
                
            var tuples = cs.Axes[1].Set.Tuples;
            for (int column = 0; column < tuples.Count; column++)
            {
                int key;
                // A caption that is not an integer leaves key at 0, so such tuples share row 0.
                int.TryParse(tuples[column].Members[0].Caption, out key);
                var target = ValuesByKey(key);
                for (int row = 0; row < indicators.Length; row++)
                {
                    var value = cs.ToDecimal(row, column);
                    var indicator = indicators[row];
                    // Here the per-key cell is assigned, not added to, while the total still
                    // accumulates.
                    target[_indicatorIndexes[indicator]] = value;
                    _summaryRow[_indicatorIndexes[indicator]] += value;
                }
            }
        }

        private decimal[] ValuesByKey(int keyValue)
        {
            if (!Values.ContainsKey(keyValue))
            {
                var newRow = new decimal[_indicatorIndexes.Count];
                Values.Add(keyValue, newRow);
            }
            return Values[keyValue];
        }
    }
}
