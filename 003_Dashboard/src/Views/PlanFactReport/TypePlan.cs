namespace Dashboard.Views.PlanFactReport
{
    /// <summary>
    /// Тип отображения плана в строке таблицы отчета "План-факт"
    /// </summary>
    public enum TypePlan
    {
        /// <summary>
        /// Календарный план
        /// </summary>
        Calendar = 0,

        /// <summary>
        /// Производственный план
        /// </summary>
        Production = 1
    }
}
