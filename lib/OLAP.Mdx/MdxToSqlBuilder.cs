using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OLAP.Mdx.MdxElements;
using SystemExt;

namespace OLAP.Mdx
{
    /// <summary>
    /// Запрос отчета для выгрузки в Excel как SQL к базе, связанной с сервером OLAP: MDX построителя читается через
    /// связанный сервер каталога куба (OPENQUERY), столбцы - по порядку группировки, затем значения.
    /// </summary>
    public class MdxToSqlBuilder
    {
        private static readonly CultureInfo Russian = CultureInfo.GetCultureInfo("ru-RU");

        /// <summary>
        /// SQL-запрос: MDX построителя на связанном сервере catalogUpper (кавычки удвоены), столбцы [группировка] для
        /// каждой из groups, затем [value1]...[valueN] - valueColumns столбцов значений.
        /// </summary>
        public static string GetSqlCommand(string catalogUpper, IMdxBuilder builder, string[] groups, int valueColumns)
        {
            var columns = groups.Concat(Enumerable.Range(1, valueColumns).Select(i => "value" + i)).Select(MdxElement.Bracket);
            return string.Format("SELECT * FROM (SELECT * FROM OPENQUERY([{0}], '{1}')) AS q ({2})",
                catalogUpper, builder.Build().Replace("'", "''"), string.Join(", ", columns));
        }

        /// <summary>
        /// Заголовки столбцов - подписи членов диапазона дат по порядку, как их называет куб: [Date] - "2024.03.05",
        /// [Pr Week] - "2024.07", [Cal Month] - "Март 2024", [Quartal] - "1.2024", [Half Year] - "1 полугодие 2024",
        /// [Year] - "2024", [Pr Month] и [Fw Month] - "3.2024". Периоды - по производственному календарю SystemExt.
        /// </summary>
        public List<string> GetMdxColumnCaptions(MdxRangeElement range)
        {
            var ends = range.GetChildren().Cast<MdxValueElement>().ToArray();
            var captions = new List<string>();
            for (var date = FirstDay(ends[0]); date <= FirstDay(ends[1]); date = date.AddDays(1))
            {
                var caption = Caption(ends[0].Name, date);
                if (caption != captions.LastOrDefault())
                {
                    captions.Add(caption);
                }
            }
            return captions;
        }

        /// <summary>
        /// Первый день периода члена иерархии дат по его ключу (ключи - DateMdxHelper.GetMdxDateValue).
        /// </summary>
        private static DateTime FirstDay(MdxValueElement member)
        {
            var keys = member.ToString().Substring(member.Name.Length + 3).TrimEnd(']').Split(new[] { "]&[" }, StringSplitOptions.None);
            var year = keys[0].Substring(0, 4);
            var number = keys.Length > 1 ? int.Parse(keys[1]) : 1;
            switch (member.Name)
            {
                case "[Dates].[Date]": return DateTime.Parse(keys[0], CultureInfo.InvariantCulture);
                case "[Dates].[Pr Week]": return ("1." + year).ParseProductionMonth().AddDays(7 * (number - 1));
                case "[Dates].[Cal Month]": return new DateTime(int.Parse(year), number, 1);
                case "[Dates].[Quartal]": return new DateTime(int.Parse(year), number * 3 - 2, 1);
                case "[Dates].[Half Year]": return new DateTime(int.Parse(year), number * 6 - 5, 1);
                case "[Dates].[Year]": return new DateTime(int.Parse(year), 1, 1);
                default: return (number + "." + year).ParseProductionMonth();
            }
        }

        private static string Caption(string hierarchy, DateTime date)
        {
            switch (hierarchy)
            {
                case "[Dates].[Date]": return date.ToString("yyyy.MM.dd", CultureInfo.InvariantCulture);
                case "[Dates].[Pr Week]": return date.ProductionYear() + "." + date.ProductionWeekNumber().ToString("00");
                case "[Dates].[Cal Month]": return Russian.TextInfo.ToTitleCase(date.ToString("MMMM", Russian.DateTimeFormat)) + " " + date.Year;
                case "[Dates].[Quartal]": return date.GetQuarter() + "." + date.Year;
                case "[Dates].[Half Year]": return date.GetHalfYear() + " полугодие " + date.Year;
                case "[Dates].[Year]": return date.Year.ToString();
                default: return date.ProductionMonthNumber() + "." + date.ProductionYear();
            }
        }
    }
}
