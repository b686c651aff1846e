using System.Collections.Generic;

namespace DashboardModels.Models.PlanFactReport
{
    /// <summary>
    /// Сотрудник в дереве подчинения.
    /// </summary>
    public class HierarchyEmployeeItem
    {
        /// <summary>
        /// Id сотрудника.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Id руководителя.
        /// </summary>
        public int? parentId { get; set; }

        /// <summary>
        /// Подчинённые.
        /// </summary>
        public List<HierarchyEmployeeItem> children { get; set; }
    }
}
