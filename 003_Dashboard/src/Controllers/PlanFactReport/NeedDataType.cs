namespace Dashboard.Controllers.PlanFactReport
{
    /// <summary>
    /// Тип необходимых данных (справочников) для отчета "План-факт"
    /// </summary>
    public enum NeedDataType
    {
        /// <summary>
        /// Необходимы данные (справочники) по плану
        /// </summary>
        Plans = 0,

        /// <summary>
        /// Необходимы данные (справочники) по факту
        /// </summary>
        Facts = 1,

        /// <summary>
        /// Необходимы данные (справочники) и по плану и по факту
        /// </summary>
        PlansAndFacts = 2
    }
}
