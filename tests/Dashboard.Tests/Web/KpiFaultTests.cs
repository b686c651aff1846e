using System;
using System.Collections.Generic;
using System.Linq;
using Dashboard.Controllers;
using Dashboard.DAL;
using Dashboard.DB.Models;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Запрос фактов показателей KPI (IndicatorsFactMdxBuilder) на кубе-заменителе.
    /// </summary>
    [Collection("System.Web")]
    public class KpiFaultTests
    {
        // Показатель без вида товара не дает столбца без вычисляемой меры: запрос выполняется, столбец - у остальных.
        [Fact]
        public void FactsQuery_LeavesOutAnIndicatorWithoutGoodsType()
        {
            string query = null;
            WebActions.Act(new SalesPlansKpiController(), WebActions.User("admin", "Administrator"), c =>
            {
                query = IndicatorsFactMdxBuilder.GetFactsMdxQuery(new Dictionary<string, string> { { "ТП", "[Ent Contacts].[Ent Employe - Name]" } },
                    new DateTime(2026, 11, 2), new[] { new IndicatorsByPeriodRpt { measureName = "SumPrice", goodsType_id = 0 }, new IndicatorsByPeriodRpt { measureName = "Weight" } });
                return null;
            });
            Assert.Equal(new[] { "sumpricefield" }, MdxRunner.Execute(query).Axes[0].Set.Tuples.Select(t => t.Members[0].Caption.ToLower()));
        }
    }
}
