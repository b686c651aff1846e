using System.Data;
using System.Linq;
using Logging;

namespace Validate
{
    /// <summary>
    /// Проверка, что в таблице есть все ожидаемые колонки. Имя можно взять в квадратные скобки:
    /// "[Вес, кг]" - колонка "Вес, кг".
    /// </summary>
    public class SchemaTableValidator
    {
        private readonly string[] _columns;
        private readonly Log _log;

        /// <summary>
        /// Проверка ожидаемых колонок; недостающие пишутся в журнал.
        /// </summary>
        public SchemaTableValidator(string[] columns, Log log)
        {
            _columns = columns.Select(el => el.Trim().TrimStart('[').TrimEnd(']')).ToArray();
            _log = log;
        }

        /// <summary>
        /// True, если в таблице все ожидаемые колонки.
        /// </summary>
        public bool Validate(DataTable table)
        {
            var missing = _columns.Where(el => !table.Columns.Contains(el)).ToArray();
            if (missing.Length > 0)
            {
                _log.Error("В таблице нет колонок: " + string.Join("; ", missing));
            }
            return missing.Length == 0;
        }
    }
}
