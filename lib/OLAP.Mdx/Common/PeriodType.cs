namespace OLAP.Mdx.Common
{
    /// <summary>
    /// Тип периода отчёта. Синонимы имеют одно значение: Days = Day; Week, Weeks = ProductionWeek;
    /// CalendarMonth = Month; Months = ProductionMonth; Single, CalendarMonth13 = YearToMonth (весь диапазон одним периодом).
    /// </summary>
    public enum PeriodType
    {
        Day = 1,
        Days = Day,
        ProductionWeek = 2,
        Week = ProductionWeek,
        Weeks = ProductionWeek,
        Month = 3,
        CalendarMonth = Month,
        ProductionMonth = 4,
        Months = ProductionMonth,
        Quarter = 5,
        HalfYear = 6,
        Year = 7,
        FourWeekPeriod = 8,
        YearToMonth = 9,
        Single = YearToMonth,
        CalendarMonth13 = YearToMonth
    }
}
