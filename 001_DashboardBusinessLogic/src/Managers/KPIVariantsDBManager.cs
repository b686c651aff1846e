/*
 * Reads and seeds one employee's monthly sales plans and KPI variant assignment, with every query
 * filtered by the employee id and month fixed in the constructor. CopyIfNotExists is the seeding
 * entry point. When the employee has no plans for the month, it calls CopyPlans, which carries
 * over last production month's variant and non-zero plans and saves them together. It then copies
 * the KPI matrix for the employee's position through KpiMatrixDbManager if that matrix is empty.
 */
using Dashboard.DB;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using DashboardModels.Models.KPI;
using SystemExt;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.BusinessLogic.Managers
{
    public class KPIVariantsDBManager
    {
        DashboardDB db;
        int emploeeId;
        DateTime month;

        public KPIVariantsDBManager(DashboardDB db, int emploeeId, DateTime month)
        {
            this.db = db;
            this.month = month;
            this.emploeeId = emploeeId;
        }

        /// <summary>
        /// Matches the month by exact equality, so stored months must equal the value passed to the
        /// constructor.
        /// </summary>
        public bool IsExistsPlans()
        {
            return db
                .SalesPlans
                .Any(el => el.employee_id == emploeeId && el.month == month);
        }

        public IQueryable<Dashboard.DB.Models.SalesPlans> GetPlans()
        {
            return GetPlans(month);
        }

        public IQueryable<Dashboard.DB.Models.SalesPlans> GetPrevPlans()
        {
            var prev = month.PrevProductionMonth();
            return GetPlans(prev);
        }

        private IQueryable<Dashboard.DB.Models.SalesPlans> GetPlans(DateTime month)
        {
            return
                db.SalesPlans
                    .ByMonth(month)
                    .Where(el => el.employee_id == emploeeId);
        }
        /// <summary>
        /// Joins the direct subordinates (parent_id equal to this employee) with their plans for
        /// the month and sums per indicator; for example, subordinate plans of 10 and 5 on
        /// indicator 3 give one entry with childPlan 15.
        /// </summary>
        public IEnumerable<ChildPlansInfo> GetChildPlans()
        {
            return
                (from employee in db
                .Employees
                .Where(el => el.parent_id == emploeeId)
                join plans in db
                .SalesPlans
                .ByMonth(month)
                on employee.id equals plans.employee_id
                select new { employee.parent_id, plans.indicator_id, plans.plan })
                .GroupBy(el => el.indicator_id)
                .Select(el => new ChildPlansInfo
                {
                    indicator_id = el.Key,
                    childPlan = el.Sum(gr => gr.plan)
                });
        }


        /// <summary>
        /// Adds plan rows without checking what the target month already holds, which is why
        /// CopyIfNotExists calls it only after IsExistsPlans returns false.
        /// </summary>
        public void CopyPlans()
        {
            try
            {
                // The variant is copied only when this month has no variant row yet; if the
                // previous month has none either, nothing is added.
                if (!db
                    .KpiEmployeeVariantsByMonth
                    .Any(el => el.employee_id == emploeeId && el.month == month))
                {
                    var prevMonth = month.PrevProductionMonth();
                    var prefVariant = db
                        .KpiEmployeeVariantsByMonth
                        .FirstOrDefault(el => el.employee_id == emploeeId && el.month == prevMonth);
                    if (prefVariant != null)
                    {
                        KpiEmployeeVariantsByMonth info = new KpiEmployeeVariantsByMonth
                        {
                            employee_id = prefVariant.employee_id,
                            month = month,
                            variant_id = prefVariant.variant_id
                        };
                        db.KpiEmployeeVariantsByMonth.Add(info);
                    }
                }

                var src = GetPrevPlans();

                // Zero plans are not carried over, and ToArray loads the previous month's rows
                // before the projection, so the new entities are built in memory.
                var result = src
                    .Where(pl => pl.plan != 0)
                    .ToArray()
                    .Select(prevPlanMonth => new Dashboard.DB.Models.SalesPlans
                    {
                        employee_id = emploeeId,
                        indicator_id = prevPlanMonth.indicator_id,
                        month = month,
                        plan = prevPlanMonth.plan,
                    });
                db.SalesPlans.AddRange(result);
                // The single SaveChanges writes both the copied variant and the copied plans.
                db.SaveChanges();
            }
            catch(Exception e)
            {
                // Any failure is rethrown wrapped, with emploeeId and month in the message and the
                // original exception kept as the inner one.
                throw new Exception(String.Format("В методе {0} контроллера {1} произошла ошибка. " +
                    "emploeeId = {2}  month={3}.",
                    "CopySalesPlansFromPrevMonth",
                    "SalesPlansKPIController",
                    emploeeId,
                    month),
                    e);
            }
        }

        public void CopyIfNotExists()
        {
            if (!IsExistsPlans())
            {
                CopyPlans();

                // Assumes the employee row exists; FirstOrDefault would return null and the next
                // line would then throw.
                var emploeeInfo = db
                    .Employees
                    .Where(el => el.id == emploeeId)
                    .Select(el => new { position_id = el.position_id })
                    .FirstOrDefault();
                var manager = new KpiMatrixDbManager(db, month, emploeeInfo.position_id);
                // The previous month's matrix is copied only when the position has no matrix for
                // this month.
                if (!manager.GetKpiMatrix().Any())
                {
                    manager.CopyFromPrevMonth();
                }
            }
        }
        /// <summary>
        /// Builds a plan row for the configured employee and month that keeps the source row's
        /// indicator and plan value.
        /// </summary>
        private Dashboard.DB.Models.SalesPlans CopyPlanToMonth(Dashboard.DB.Models.SalesPlans prevPlanMonth)
        {
            return new Dashboard.DB.Models.SalesPlans
            {
                employee_id = emploeeId,
                indicator_id = prevPlanMonth.indicator_id,
                month = month,
                plan = prevPlanMonth.plan,
            };
        }
    }
}
