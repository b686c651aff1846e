using System.Collections.Generic;
using System.Linq;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using DashboardModels.Models.KPI;

namespace DashboardModels.Models.Extensions
{
    /// <summary>
    /// Выборки KPI для страниц.
    /// </summary>
    public static class KpiExt
    {
        /// <summary>
        /// Варианты KPI должности.
        /// </summary>
        public static IQueryable<Variants> GetVariants(this IQueryable<KpiVariant> variants, int position_id)
        {
            return variants.ByPosition(position_id)
                .OrderBy(el => el.id)
                .Select(el => new Variants { id = el.id, name = el.name, description = el.description });
        }

        /// <summary>
        /// Названия статусов согласования по id.
        /// </summary>
        public static Dictionary<int, string> ToDictionary(this IQueryable<KpiApprovalStatus> statuses)
        {
            return statuses.ToDictionary(el => el.id, el => el.name);
        }

        /// <summary>
        /// Записи истории согласования с их авторами, по дате.
        /// </summary>
        public static IQueryable<CommentData> ToCommentsData(this IQueryable<KpiApproveHistory> histories, IQueryable<Employee> employees)
        {
            // Последние записи групп (LastOfGroup) уже в памяти: сотрудники присоединяются к ним тоже в памяти.
            if (histories is EnumerableQuery)
            {
                employees = employees.ToArray().AsQueryable();
            }
            return histories.Join(employees, el => el.requestEmployee_id, el => (int?)el.id, (history, employee) => new CommentData
                {
                    date = history.hst_datetime,
                    surname = employee.surname,
                    name = employee.name,
                    comment = history.comment
                })
                .OrderBy(el => el.date);
        }
    }
}
