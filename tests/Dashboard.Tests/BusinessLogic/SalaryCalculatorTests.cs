using Dashboard.BusinessLogic;
using DashboardModels.Models.SalaryInfo;
using Xunit;

namespace Dashboard.Tests.BusinessLogic
{
    /// <summary>
    /// Премия по показателю в расчете зарплаты (SalesSalary/GetSalary): процент к выплате и суммы.
    /// </summary>
    public class SalaryCalculatorTests
    {
        // Факт ниже прошлого - 30 %, факт под 80 % - 50 %, иначе факт; с toLower - факт как есть; всё не выше payedMax.
        [Theory]
        [InlineData(90, 100, 90, false, 120, 90)]
        [InlineData(90, 100, 120, false, 120, 30)]
        [InlineData(70, 100, 90, false, 120, 50)]
        [InlineData(70, 100, 120, true, 120, 70)]
        [InlineData(110, 100, 90, false, 100, 100)]
        public void BonusDetails_PayedPercentByFactAndCap(decimal factPercent, decimal factCurrent, decimal factPrev, bool toLower,
            decimal payedMax, decimal expectedPercent)
        {
            var detail = new BonusDetailInfo
            {
                factPercent = factPercent, factCurrent = factCurrent, factPrev = factPrev, toLower = toLower,
                payedMax = payedMax, bonus = 20
            };

            new SalaryCalculator().CalculateBonusDetails(1000, new[] { detail });

            Assert.Equal(expectedPercent, detail.payedPercent);
            Assert.Equal(expectedPercent * 20 / 100, detail.totalBonus);
            Assert.Equal(200, detail.bonusSum);
            Assert.Equal(expectedPercent * 20 / 100 * 1000 / 100, detail.charge);
        }
    }
}
