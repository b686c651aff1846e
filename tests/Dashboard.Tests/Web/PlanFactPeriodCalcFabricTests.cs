using System;
using Dashboard.Controllers.PlanFactReport;
using Dashboard.Models;
using Dashboard.Views.PlanFactReport;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// План-факт по сотрудникам (PlanFactReport/GetSubGroups): месяцы плана по роли сотрудника.
    /// </summary>
    public class PlanFactPeriodCalcFabricTests
    {
        // Менеджер планирует по производственным месяцам, руководители - по календарным; другая роль - ошибка.
        [Fact]
        public void IdentifyPlanType_ByRole()
        {
            Assert.Equal(TypePlan.Production, PlanFactPeriodCalcFabric.IdentifyPlanType(DashboardRoles.Manager));
            Assert.Equal(TypePlan.Calendar, PlanFactPeriodCalcFabric.IdentifyPlanType(DashboardRoles.Director));
            Assert.Throws<ArgumentException>(() => PlanFactPeriodCalcFabric.IdentifyPlanType(DashboardRoles.Accountant));
        }
    }
}
