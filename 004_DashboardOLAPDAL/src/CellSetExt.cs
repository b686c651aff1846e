/*
 * Reads ADOMD CellSet cells as decimals or as two-decimal invariant strings. Every read converts
 * through GetDecimalFromNumber, which logs a failed conversion to a lazily created NLog logger and
 * yields 0 instead of throwing. ToNullableDecimal keeps an empty cell as null, while ToDecimal and
 * ToStringNumber turn empty or unreadable cells into 0.
 */
using Microsoft.AnalysisServices.AdomdClient;
using NLog;
using System;
using System.Globalization;

namespace Dashboard.OLAP.DAL
{
    public static class CellSetExt
    {
        private static Logger _logger;
        /// <summary>
        /// The logger is created on first access and reused after that.
        /// </summary>
        public static Logger Logger { get { return _logger != null ? _logger : _logger = LogManager.GetLogger("CellSetExt"); } }

        /// <summary>
        /// Takes row before column, the reverse of ToDecimal, and indexes Cells as [column, row].
        /// </summary>
        public static decimal? ToNullableDecimal(this CellSet cs, int row, int column)
        {
            var objValue = cs.Cells[column, row].Value;
            if (objValue != null)
            {
                return GetDecimalFromNumber(objValue);
            }

            return null;
        }

        /// <summary>
        /// Int32 and Int16 are converted directly; any other numeric type goes through
        /// Convert.ToDecimal. A value that can't be converted is logged and returned as 0.
        /// </summary>
        private static decimal GetDecimalFromNumber(object objValue)
        {
            decimal retVal = default(decimal);
            if (objValue == null) return retVal;

            try
            {
                switch (objValue.GetType().Name)
                {
                    case "Int32": retVal = (decimal)(Int32)objValue; break;
                    case "Int16": retVal = (decimal)(Int16)objValue; break;
                    default: retVal = Convert.ToDecimal(objValue); break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка преобразования значения ({0})", objValue), ex);
            }

            return retVal;
        }

        /// <summary>
        /// With no row the cell is read by its single ordinal. Any exception while reading, such as
        /// an index out of range, yields 0.
        /// </summary>
        public static decimal ToDecimal(this CellSet cs, int column, int? row = null)
        {
            try
            {
                object objValue;
                if (!row.HasValue)
                    objValue = cs.Cells[column].Value;
                else
                    objValue = cs.Cells[column, row.Value].Value;

                return GetDecimalFromNumber(objValue);
            }
            catch (Exception)
            {
                return GetDecimalFromNumber(0);
            }
        }

        public static string ToStringNumber(this CellSet cs, int column, int? row = null)
        {
            // Formats with two decimals and a dot whatever the thread culture, so 1234.5 becomes
            // "1234.50".
            return cs.ToDecimal(column, row).ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
