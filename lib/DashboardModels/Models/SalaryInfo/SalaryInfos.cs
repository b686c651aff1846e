namespace DashboardModels.Models.SalaryInfo
{
    /// <summary>
    /// Зарплата сотрудника за месяц с расчётом премии и штрафами.
    /// </summary>
    public class SalaryInfo
    {
        /// <summary>
        /// Id зарплаты.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Оклад.
        /// </summary>
        public decimal staticPart { get; set; }

        /// <summary>
        /// Премия.
        /// </summary>
        public decimal bonusPart { get; set; }

        /// <summary>
        /// Рассчитанная премия.
        /// </summary>
        public decimal bonusPartCalculates { get; set; }

        /// <summary>
        /// Сумма штрафов и поощрений.
        /// </summary>
        public decimal finesSum { get; set; }

        /// <summary>
        /// Итого.
        /// </summary>
        public decimal amount { get; set; }

        /// <summary>
        /// Премия по показателям.
        /// </summary>
        public BonusDetailInfo[] bonusDetails { get; set; }

        /// <summary>
        /// Штрафы и поощрения.
        /// </summary>
        public FinesDetailInfo[] finesDetails { get; set; }
    }

    /// <summary>
    /// Премия по показателю: план, факт, проценты и начисление.
    /// </summary>
    public class BonusDetailInfo
    {
        /// <summary>
        /// Id показателя.
        /// </summary>
        public int indicator_id { get; set; }

        /// <summary>
        /// Название показателя.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Вес показателя в премии, %.
        /// </summary>
        public decimal bonus { get; set; }

        /// <summary>
        /// Максимальный процент выплаты.
        /// </summary>
        public decimal payedMax { get; set; }

        /// <summary>
        /// План.
        /// </summary>
        public decimal plan { get; set; }

        /// <summary>
        /// Факт месяца.
        /// </summary>
        public decimal factCurrent { get; set; }

        /// <summary>
        /// Выполнение плана, %.
        /// </summary>
        public decimal factPercent { get; set; }

        /// <summary>
        /// Факт прошлого месяца.
        /// </summary>
        public decimal factPrev { get; set; }

        /// <summary>
        /// Факт к прошлому месяцу, %.
        /// </summary>
        public decimal factPercentPrev { get; set; }

        /// <summary>
        /// Платить процент выполнения как есть.
        /// </summary>
        public bool toLower { get; set; }

        /// <summary>
        /// Процент выплаты.
        /// </summary>
        public decimal payedPercent { get; set; }

        /// <summary>
        /// Итоговый процент премии по показателю.
        /// </summary>
        public decimal totalBonus { get; set; }

        /// <summary>
        /// Премия по показателю при полном выполнении.
        /// </summary>
        public decimal bonusSum { get; set; }

        /// <summary>
        /// Начислено.
        /// </summary>
        public decimal charge { get; set; }
    }

    /// <summary>
    /// Штраф (отрицательное значение) или поощрение.
    /// </summary>
    public class FinesDetailInfo
    {
        /// <summary>
        /// Id.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Название.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Сумма.
        /// </summary>
        public decimal value { get; set; }
    }
}
