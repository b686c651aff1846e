using System;
using Dashboard.OLAP.Mdx;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using Xunit;

namespace Dashboard.Tests.Mdx
{
    /// <summary>
    /// Выгрузка отчетов OLAP в Excel (ExcelExportHelper): заголовки столбцов периодов.
    /// </summary>
    public class MdxToSqlBuilderTests
    {
        private static string[] Captions(PeriodType period, DateTime begin, DateTime end)
        {
            return new MdxToSqlBuilder().GetMdxColumnCaptions(RallerioMdxHelper.GetMdxDateRange(begin, end, period)).ToArray();
        }

        // Производственные месяцы и недели диапазона, как их называет куб; неделя 2027 года (от 25.01.2027) - первая.
        [Fact]
        public void ColumnCaptions_AreTheProductionPeriodsOfTheRange()
        {
            Assert.Equal(new[] { "8.2026", "9.2026", "10.2026", "11.2026", "12.2026" },
                Captions(PeriodType.ProductionMonth, new DateTime(2026, 8, 10), new DateTime(2026, 12, 27)));
            Assert.Equal(new[] { "2026.51", "2026.52", "2027.01" },
                Captions(PeriodType.ProductionWeek, new DateTime(2027, 1, 11), new DateTime(2027, 1, 31)));
        }
    }
}
