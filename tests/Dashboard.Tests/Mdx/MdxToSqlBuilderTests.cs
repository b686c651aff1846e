using System;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.Mdx;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MdxElements;
using Xunit;

namespace Dashboard.Tests.Mdx
{
    /// <summary>
    /// Выгрузка отчетов OLAP в Excel (ExcelExportHelper): заголовки столбцов периодов и SQL, читающий MDX отчета
    /// через связанный сервер куба.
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

        // SQL: MDX построителя с удвоенными кавычками на связанном сервере каталога, столбцы группировок, затем значений.
        [Fact]
        public void SqlCommand_ReadsTheMdxThroughTheLinkedServer()
        {
            var builder = new MdxBuilderFactory().Create().Cube("Dashboard")
                .Columns(new TypedMdxElement("SumPrice", "Weight"))
                .Rows(new TypedMdxElement(new MdxHierarchy("[Ent Contacts].[Contact - Name]").Children()))
                .Where(new[] { new MdxHierarchy("[Ent Goods].[Ent Brends - Name]").Value("Д'Артаньян") });

            var sql = MdxToSqlBuilder.GetSqlCommand("DASHBOARD", builder, new[] { "Contact_name" }, 2);

            Assert.Equal("SELECT * FROM (SELECT * FROM OPENQUERY([DASHBOARD], '" + builder.Build().Replace("Д'", "Д''")
                + "')) AS q ([Contact_name], [value1], [value2])", sql);
        }
    }
}
