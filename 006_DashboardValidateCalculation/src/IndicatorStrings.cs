/*
 * Holds indicator display names that serve as lookup keys against the name column loaded from
 * rpt_ByPeriods_Indicators, so each value has to match that column exactly, including case and
 * punctuation.
 */
namespace Dashboard.ValidateCalculation
{
    public class IndicatorStrings
    {
        public const string DelRub = "Отгрузка факт, руб";
        public const string DelPlanRub = "Себестоимость, руб";
        public const string PrimeCostPlanRub = "Себестоимость (плановая), руб";
        public const string DelKg = "Отгрузка факт, кг";
        public const string DelCount = "Количество отгрузок, шт";
        public const string ContactCount = "Количество сработавших точек, шт";
        public const string DebitDolgEnd = "Задолженность, руб";
        public const string DebitOverdue = "Просроченная задолженность, руб";
        public const string DebitOverdueFrom8 = "Просроченная задолженность от 8 дней, руб";
        public const string ReturnsCount = "Количество возвратов";
        public const string ReturnsSumRub = "Возвраты, руб";
    }
}
