using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Exports.Excel.Data
{
    /// <summary>
    /// Строки отчёта из результата запроса, читаются по одной при записи листа. Первые
    /// groupCount колонок - группировки (текст), остальные - значения.
    /// </summary>
    public class SqlProviderExcelDataRowInfos : IEnumerable<object[]>
    {
        private readonly IDataReader _reader;

        /// <summary>
        /// Строки из открытого результата запроса с заголовками колонок.
        /// </summary>
        public SqlProviderExcelDataRowInfos(IDataReader reader, string[] captions, int groupCount)
        {
            _reader = reader;
            Captions = captions;
            GroupCount = groupCount;
        }

        /// <summary>
        /// Заголовки колонок.
        /// </summary>
        public string[] Captions { get; private set; }

        /// <summary>
        /// Число колонок группировок.
        /// </summary>
        public int GroupCount { get; private set; }

        /// <summary>
        /// Значения следующей строки результата.
        /// </summary>
        public IEnumerator<object[]> GetEnumerator()
        {
            while (_reader.Read())
            {
                var values = new object[_reader.FieldCount];
                _reader.GetValues(values);
                yield return values;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
