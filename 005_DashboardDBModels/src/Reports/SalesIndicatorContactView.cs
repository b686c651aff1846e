using System.ComponentModel;

namespace Dashboard.DB.Models.Reports
{
    /// <summary>
    /// Per-contact sales indicators for the report view, with weight and sum compared with the day
    /// before and the same day of the week before.
    /// </summary>
    public class SalesIndicatorContactView
    {
        public int contact_id { get; set; }

        /// <summary>
        /// Вес
        /// </summary>
        [DisplayName("Вес")]
        public decimal? Weight { get; set; }

        /// <summary>
        /// Средний вес
        /// </summary>
        [DisplayName("Средний вес")]
        public decimal? AvgWeight { get; set; }

        /// <summary>
        /// Валовая прибыль
        /// </summary>
        public decimal? Profit { get; set; }

        /// <summary>
        /// План
        /// </summary>
        public decimal? PlanSum { get; set; }

        /// <summary>
        /// Рост к пред. дню
        /// </summary>
        [DisplayName("Рост к пред. дню")]
        public decimal? DayBeforeWeight { get; set; }

        /// <summary>
        /// К аналог. дню пред нед.
        /// </summary>
        [DisplayName("К аналог. дню пред нед.")]
        public decimal? WeekBeforeWeight { get; set; }

        /// <summary>
        /// Рост к пред. дню
        /// </summary>
        [DisplayName("Рост к пред. дню")]
        public decimal? DayBeforeSum { get; set; }

        /// <summary>
        /// К аналог. дню пред нед.
        /// </summary>
        [DisplayName("К аналог. дню пред нед.")]
        public decimal? WeekBeforeSum { get; set; }

        /// <summary>
        /// План
        /// </summary>
        [DisplayName("План")]
        [DefaultValue(1)]
        public int? Plan { get; set; }

        /// <summary>
        /// Факт
        /// </summary>
        [DisplayName("Факт")]
        [DefaultValue(1)]
        public int? Fakt { get; set; }

        /// <summary>
        /// Отгружено по плану
        /// </summary>
        [DisplayName("Отгружено по плану")]
        [DefaultValue(1)]
        public int? FaktByPlan { get; set; }

        /// <summary>
        /// Сумма
        /// </summary>
        [DisplayName("Сумма")]
        public decimal? Sum { get; set; }

        /// <summary>
        /// Shown as gross profit, the same title as Profit's summary.
        /// </summary>
        [DisplayName("Валовая прибыль")]
        public decimal? ProfitSum { get; set; }

        /// <summary>
        /// Средняя сумма
        /// </summary>
        [DisplayName("Средняя сумма")]
        public decimal? AvgSum { get; set; }

        /// <summary>
        /// Доля ММЛ
        /// </summary>
        [DisplayName("Доля ММЛ")]
        public decimal? MMLSum { get; set; }

        /// <summary>
        /// Number of deliveries.
        /// </summary>
        public int DeliveryCount { get; set; }

        /// <summary>
        /// Number of outlets.
        /// </summary>
        public int CountTT { get; set; }
    }
}
