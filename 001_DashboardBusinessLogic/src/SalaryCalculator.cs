/*
 * Computes bonus detail figures and the total pay amount from plain decimals, mutating each detail
 * object in place.
 */
using System.Collections.Generic;
using DashboardModels.Models.SalaryInfo;
using WebGrease.Css.Extensions;

namespace Dashboard.BusinessLogic
{
    public class SalaryCalculator
    {
        public void CalculateBonusDetails(decimal bonusPart, IEnumerable<BonusDetailInfo> bonusDetails)
        {
            bonusDetails.ForEach(el =>
                    {
                        // payedPercent is set first because totalBonus and charge depend on it.
                        // Example: bonus 1000 at 70 percent gives 700, and bonusPart 20 then makes
                        // bonusSum 200 and charge 140.
                        el.payedPercent = GetPayedPercent(el);

                        el.totalBonus = el.payedPercent * el.bonus / 100;

                        el.bonusSum = el.bonus * bonusPart / 100;
                        el.charge = el.totalBonus * bonusPart / 100;
                    });
        }

        /// <summary>
        /// When toLower is set, factPercent is used as is. Otherwise, a drop from factPrev to
        /// factCurrent pays 30, and no drop pays factPercent only from 80 up, else 50. The result
        /// is capped at payedMax; for example, 85 with payedMax 70 gives 70.
        /// </summary>
        private static decimal GetPayedPercent(BonusDetailInfo el)
        {
            decimal payedPercent = el.toLower
                          ? el.factPercent
                                 : el.factCurrent < el.factPrev
                                 ? 30
                                 : (el.factPercent >= 80 ? el.factPercent : 50);

            return payedPercent > el.payedMax
                            ? el.payedMax
                            : payedPercent;
        }

        /// <summary>
        /// finesSum is added, so deductions must arrive as negative numbers.
        /// </summary>
        public decimal CalculateTotalAmount(decimal staticPart, decimal bonusPart, decimal finesSum)
        {
            return staticPart + bonusPart + finesSum;
        }
    }
}
