/*
 * Approval helpers for a monthly KPI variant, driven by its ApproveHistories collection, whose
 * last entry gives the status, the approve flag and the latest comment.
 * IsCanSubmitForApproveWithChilds first queries the database for the same month's variants of
 * active subordinates and requires every one of them to be approved. It then defers to
 * IsCanSubmitForApprove, which needs a parent employee and a status of NotSent or NotApproved.
 */
using System;
using System.Linq;
using Dashboard.DB.Models.KPI;

namespace Dashboard.DB.Models.ModelExt
{
    public static class KpiEmployeeVariantsByMonthExt
    {
        public static ApprovalStatusEnum GetApprovalStatus(this KpiEmployeeVariantsByMonth variantByMonth)
        {
            // The last entry in collection order decides the status; an empty history means
            // NotSent.
            var approveHistory = variantByMonth.ApproveHistories.LastOrDefault();
            if (approveHistory != null)
            {
                return (ApprovalStatusEnum) approveHistory.approvalStatus_id;
            }
            return ApprovalStatusEnum.NotSent;
        }

        /// <summary>
        /// Проверить, что вариант KPI может быть отправлен руководителю. Дочерние сотрудники должны быть обязательно согласованы.         
        /// </summary>
        public static bool IsCanSubmitForApproveWithChilds(this KpiEmployeeVariantsByMonth variantByMonth, DashboardDB db)
        {
            // A child with no end date, or with an end date after the variant's month, still
            // counts. A child whose end date falls on or before that month is ignored.
            var childrenEmployeeIds = variantByMonth
                .Employee
                .ChildrenEmployees
                .Where(
                    ce => !ce.endDate.HasValue || ce.endDate > variantByMonth.month
                )
                .Select(e => e.id).ToArray();

            var month = variantByMonth.month;
            if (childrenEmployeeIds.Length > 0)
            {
                var variantsByMonth = db.KpiEmployeeVariantsByMonth.Where(v =>
                        v.month == month && childrenEmployeeIds.Any(id => id == v.employee_id)
                ).ToArray();

                // Every active child must have a variant for the month. Example: three active
                // children but only two variants found makes the counts differ, so the result is
                // false.
                if (variantsByMonth.Length == childrenEmployeeIds.Length)
                {
                    return variantsByMonth.All(v => v.IsApproved()) && variantByMonth.IsCanSubmitForApprove();
                }
                return false;
            }

            // With no active children, only the variant's own status and the presence of a parent
            // matter.
            return variantByMonth.IsCanSubmitForApprove();
        }

        public static bool IsCanSubmitForApprove(this KpiEmployeeVariantsByMonth variantByMonth)
        {
            // An employee with no parent cannot submit, whatever the status is.
            if (!variantByMonth.Employee.parent_id.HasValue)
                return false;
            var approveStatus = variantByMonth.GetApprovalStatus();
            return approveStatus == ApprovalStatusEnum.NotSent || approveStatus == ApprovalStatusEnum.NotApproved;
        }

        public static bool IsApproved(this KpiEmployeeVariantsByMonth variantByMonth)
        {
            var ahLast = variantByMonth.ApproveHistories.LastOrDefault();
            // The variant counts as approved only when the last entry has approve set. No history
            // at all means not approved.
            return ahLast != null && ahLast.approve;
        }

        public static string GetComment(this KpiEmployeeVariantsByMonth variantByMonth)
        {
            var ahLast = variantByMonth.ApproveHistories.LastOrDefault();
            if (ahLast == null)
                return string.Empty;
            return CreateComment(ahLast.comment, ahLast.hst_datetime);
        }

        private static string CreateComment(string comment, DateTime commentDate)
        {
            // The timestamp is written as year.month.day and 24-hour time, followed by a space and
            // the comment text.
            return commentDate.ToString("yyyy.MM.dd HH:mm:ss") + " " + comment;
        }


        public static string[] GetAllComments(this KpiEmployeeVariantsByMonth variantByMonth)
        {
            // A null collection gives null rather than an empty array. The entries keep collection
            // order.
            if (variantByMonth.ApproveHistories != null)
                return variantByMonth.ApproveHistories.Select(ah => CreateComment(ah.comment, ah.hst_datetime)).ToArray();
            return null;
        }
    }
}
