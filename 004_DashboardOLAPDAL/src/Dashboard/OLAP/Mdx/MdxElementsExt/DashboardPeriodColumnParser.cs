/*
 * Turns a period column name into the member key pieces for its PeriodType. Parse strips leading
 * 'p' characters, splits on underscores while dropping empty pieces, and hands the pieces to the
 * parser registered in _parseFunctions. An unregistered PeriodType, a missing piece or an
 * unparsable number throws.
 */
using System;
using System.Collections.Generic;
using OLAP.Mdx.Common;

namespace Dashboard.OLAP.Mdx.MdxElementsExt
{
    public static class DashboardPeriodColumnParser
    {
        public static string[] Parse(PeriodType periodType, string columnName)
        {
            // TrimStart removes every leading 'p', and RemoveEmptyEntries drops pieces from
            // doubled or trailing underscores, so "p10_3_" gives ["10","3"].
            var columnPieces = columnName.TrimStart('p').Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            var parseFunction = _parseFunctions[periodType];
            return parseFunction(columnPieces);
        }

        /// <summary>
        /// Pieces are year, month and day, and the result is one string of the form
        /// yyyy-MM-ddT00:00:00. An impossible date throws.
        /// </summary>
        private static string[] ParseDay(string[] arr)
        {
            var year = int.Parse(arr[0]);
            var month = int.Parse(arr[1]);
            var day = int.Parse(arr[2]);
            var date = new DateTime(year, month, day);
            return new string[] { String.Format("{0}T00:00:00", date.ToString("yyyy-MM-dd"))};
        }

        private static string[] Return(string[] arr)
        {
            return arr;
        }

        /// <summary>
        /// Looks up the first piece in _months and returns the second piece first, then that month
        /// number.
        /// </summary>
        private static string[] ParseCalendarMonth(string[] arr)
        {
            var month = arr[1];
            var monthN = _months[arr[0]];
            return new string[] { month, monthN.ToString() };
        }

        private static string[] ParseProductionMonth(string[] arr)
        {
            var month = arr[2];
            // Integer division, so "12" gives 3 and "13" also gives 3.
            var monthN = int.Parse(arr[1])/4;
            return new string[] { month, monthN.ToString() };
        }

        private static string[] ParseQuarter(string[] arr)
        {
            return new string[] { arr[1], arr[0] };
        }

        private static string[] ParseHalfYear(string[] arr)
        {
            // Keeps the third and first pieces in that order and drops the second.
            return new string[] { arr[2], arr[0] };
        }

        private static IDictionary<string, Int32> _months = new Dictionary<string, int>()
        {
            {"Январь", 1}
            , {"Февраль", 2}
            , {"Март", 3}
            , {"Апрель", 4}
            , {"Май", 5}
            , {"Июнь", 6}
            , {"Июль", 7}
            , {"Август", 8}
            , {"Сентябрь", 9}
            , {"Октябрь", 10}
            , {"Ноябрь", 11}
            , {"Декабрь", 12}
        };

        private static IDictionary<PeriodType, Func<string[], string[]>> _parseFunctions = new Dictionary<PeriodType, Func<string[], string[]>>()
        {
            {PeriodType.Day, ParseDay}
            , {PeriodType.Week, Return}
            , {PeriodType.CalendarMonth, ParseCalendarMonth}
            , {PeriodType.ProductionMonth, ParseProductionMonth}
            , {PeriodType.Quarter, ParseQuarter}
            , {PeriodType.HalfYear, ParseHalfYear}
            , {PeriodType.Year, Return}
        };
    }
}
