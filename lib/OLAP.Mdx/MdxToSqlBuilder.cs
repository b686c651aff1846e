using System;
using System.Collections.Generic;
using OLAP.Mdx.MdxElements;

namespace OLAP.Mdx
{
    /// <summary>
    /// Запрос отчета для выгрузки в Excel как SQL к базе, где лежат данные куба. Соответствие
    /// иерархий и мер куба таблицам базы знает только заменитель сервера OLAP (Dashboard.cube в
    /// stubs/Microsoft.AnalysisServices.AdomdClient), SQL по нему здесь не строится: оба метода
    /// отказывают, и выгрузка сообщает пользователю об ошибке.
    /// </summary>
    public class MdxToSqlBuilder
    {
        /// <summary>
        /// SQL-запрос: столбцы группировок groups, затем valueColumns столбцов значений.
        /// </summary>
        public static string GetSqlCommand(string catalogUpper, IMdxBuilder builder, string[] groups, int valueColumns)
        {
            throw new NotSupportedException("Выгрузка в Excel требует соответствия куба " + catalogUpper + " таблицам базы");
        }

        /// <summary>
        /// Заголовки столбцов - члены диапазона дат по порядку.
        /// </summary>
        public List<string> GetMdxColumnCaptions(MdxRangeElement range)
        {
            throw new NotSupportedException("Заголовки членов " + range + " требуют соответствия куба таблицам базы");
        }
    }
}
