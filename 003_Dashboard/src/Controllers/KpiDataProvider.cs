/*
 * Serves KPI data for one employee and one month: the month's variant assignment, the approval
 * workflow over it, sales and KS plans, and plan/fact tables that combine database plans with
 * facts from an OLAP cube. Approval calls go through SendToApproveVariant, which appends a
 * KpiApproveHistory row and saves. A decline also queues "rework" history rows for the declined
 * employee's subordinates, which the same SaveChanges writes. The plan writers insert or update
 * one row and delete it when the plan is zero, saving at once. GetSalesPlansFromDb left-joins
 * indicators, variant shares, own and child plans and previous-month facts into one row per
 * indicator, sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;
using System.Net;
using System.Web.Http;
using Dashboard.BusinessLogic;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using Dashboard.OLAP.DAL;
using DashboardModels.Models.KPI;
using SystemExt;
using Core.Web;
using Dashboard.DAL;
using Dashboard.OLAP.Mdx;
using LinqExtIn;
using OLAP.Mdx;
using ServicesExt;

namespace Dashboard.Controllers
{
    /// <summary>
    /// Queries default to the employee_id and month set in the constructor. Methods that take their
    /// own month or employee_id parameter use that parameter instead, because it hides the field.
    /// </summary>
    public class KpiDataProvider : IKPIDataProvider
    {
        private DashboardDB db;
        private int employee_id;
        private DateTime month;

        private static NLog.Logger logger = NLog.LogManager.GetLogger(typeof (KpiDataProvider).Name);

        public KpiDataProvider(DashboardDB db, int employee_id, DateTime month)
        {
            this.month = month;
            this.employee_id = employee_id;
            this.db = db;
        }

        public KpiEmployeeVariantsByMonth GetEmployeeVariantByMonth(int variantId)
        {
            // Returns null when no row matches, and the month must be equal to the field exactly.
            return db.KpiEmployeeVariantsByMonth.FirstOrDefault(v=>v.variant_id == variantId && v.month == month && v.employee_id == employee_id);
        }

        public int GetEmployeeVariantByMonthId(int variantId)
        {
            var model = GetEmployeeVariantByMonth(variantId);
            // Callers that need only the id get an exception here instead of a null to check.
            if (model == null)
            {
                throw new NullReferenceException(string.Format("Не найден вариант для сотрудника {0} месяца {1} варианта {2}", employee_id, month, variantId));
            }

            return model.id;
        }

        public void SendToApproveVariant(Employee requestEmployee, KpiEmployeeVariantsByMonth variantByMonth, string comment,
            ApprovalStatusEnum approvalStatus = ApprovalStatusEnum.Sent, bool approved = false)
        {
            if (variantByMonth == null) throw new ObjectNotFoundException("Передан пустой объект типа 'KpiEmployeeVariantsByMonth'");

            // The last entry is taken in collection order; nothing here sorts by hst_datetime.
            var lastApproval = variantByMonth.ApproveHistories.LastOrDefault();
            // Once the latest entry is an approval, any further call returns without writing
            // anything.
            if (lastApproval != null && lastApproval.approve) return;

            // Only approving or declining needs the requester to be the employee's direct parent;
            // a Sent status can be posted by anyone.
            if (approvalStatus == ApprovalStatusEnum.Approved || approvalStatus == ApprovalStatusEnum.Declined)
            {
                if (requestEmployee.id != variantByMonth.Employee.parent_id)
                {
                    throw new InvalidOperationException(string.Format("Попытка согласования плана пользователем с id = {0}, не являющимся родительским по отношению к сотруднику с id = {1}", requestEmployee.id, variantByMonth.employee_id));
                }
            }

            // An approval with an empty comment gets a default text. Because of the else-if, the
            // subordinates' rework rows are queued only on a decline that has approved false.
            if (approved && String.IsNullOrEmpty(comment))
            {
                comment = "Cогласовано";
            }
            else if (approvalStatus == ApprovalStatusEnum.Declined)
            {
                // The declined employee's tree key is rebuilt as the requester's key plus the
                // employee id. This holds only because the parent check above has passed.
                SetApproveStatusToEmployee(requestEmployee.id, requestEmployee.treeKey + "." + variantByMonth.employee_id, variantByMonth.month);
            }

            var newApprove = CreateApproveHistory(requestEmployee.id, variantByMonth, approvalStatus, comment, approved);
            db.ApproveHistories.Add(newApprove);
            // This single save writes the new history row together with any rows
            // SetApproveStatusToEmployee added.
            db.SaveChanges();
        }

        private void SetApproveStatusToEmployee(int requestEmployeeId, string parentTreeKey, DateTime month)
        {
            var employees = db.Employees.ToArray().Where(e => e.treeKey == parentTreeKey + "." + e.id);

            const string comment = "Доработать";

            foreach (var employee in employees)
            {
                // Only the first variant row for the month is used; a subordinate without one gets
                // no history row.
                var employeeVariant = employee.KpiEmployeeVariantsByMonth.Where(v => v.month == month).FirstOrDefault();
                if (employeeVariant != null)
                {
                    //необходимо создать статус на согласовании 
                    //(у руководителей непосредственно подчиненных искомых сотрудников)

                    var newApprove = CreateApproveHistory(requestEmployeeId, employeeVariant, ApprovalStatusEnum.Sent, comment, false);
                    // Rows are only added to the context here; the caller's SaveChanges persists
                    // them.
                    db.ApproveHistories.Add(newApprove);
                }
            }
        }

        private static KpiApproveHistory CreateApproveHistory(int requestEmployeeId, KpiEmployeeVariantsByMonth variantByMonth, ApprovalStatusEnum approvalStatus, string comment, bool approved)
        {
            // The time stamp is local server time. employee_id comes from the variant, while the
            // requester is stored separately.
            return new KpiApproveHistory()
             {
                 approvalStatus_id = (int)approvalStatus,
                 approve = approved,
                 comment = comment,
                 employee_id = variantByMonth.employee_id,
                 employeeVariantsByMonth_id = variantByMonth.id,
                 hst_datetime = DateTime.Now,
                 requestEmployee_id = requestEmployeeId
             };
        }

        public void ApproveVariant(Employee requestEmployee, KpiEmployeeVariantsByMonth variantByMonth, string comment, bool approved)
        {
            // The approved flag is passed on as well, so the history row's approve column matches
            // the chosen status.
            var approvalStatus = approved ? ApprovalStatusEnum.Approved : ApprovalStatusEnum.Declined;
            this.SendToApproveVariant(requestEmployee, variantByMonth, comment, approvalStatus, approved);
        }

        public bool IsCanBeSendToApproveVariant(KpiEmployeeVariantsByMonth variantByMonth)
        {
            var lastApproval = variantByMonth.ApproveHistories.LastOrDefault();
            // A variant with no history yet can be sent; one whose last status is UnderReview or
            // Declined cannot.
            return lastApproval == null || (lastApproval.approvalStatus_id != (int)ApprovalStatusEnum.UnderReview && lastApproval.approvalStatus_id != (int)ApprovalStatusEnum.Declined);
        }

        private IQueryable<Employee> GetChildEmployees()
        {
            // Selects direct children by parent_id only, not deeper levels of the tree.
            return db.Employees.Where(el => el.parent_id == employee_id);
        }

        /// <summary>
        /// Планы подчиненных сотрудника по показателю за месяц: по строке на подчиненного (id, ФИО,
        /// план; без плана - 0), по ФИО.
        /// </summary>
        public IEnumerable<SalesPlansInfo> GetSalesPlansInfosByEmployee(int indicator_id)
        {
            var children = GetChildEmployees().ToArray();
            var plans = GetPlans(children.Select(el => el.id).ToArray(), indicator_id).ToArray();
            return children.LeftJoin(plans, el => el.id, el => el.employee_id, (employee, plan) => new SalesPlansInfo
                {
                    id = employee.id,
                    name = employee.surname + " " + employee.name,
                    plan = plan == null ? 0 : plan.plan
                })
                .OrderBy(el => el.name)
                .ToArray();
        }

        public IEnumerable<SalesPlans> GetPlans(IEnumerable<int> emploeesIds, int indicator_id)
        {
            // Filters by the constructor's month. Contains over the id list becomes a set filter
            // in the query.
            return db.SalesPlans.ByMonth(month).Where(el => emploeesIds.Contains(el.employee_id) && el.indicator_id == indicator_id);
        }

        public IEnumerable<PlanFactDataInfo> GetFactsFromOlap(Dictionary<string, string> employees, DateTime month, IndicatorsByPeriodRpt[] indicatorsByPeriodRpts)
        {
            // This overload takes an explicit month and an employee dictionary and builds the MDX
            // without the security decorator used by the other overload. The second argument is a
            // label passed to MdxRunner.
            var cellSet = MdxRunner.Execute(IndicatorsFactMdxBuilder.GetFactsMdxQuery(employees, month, indicatorsByPeriodRpts), "Запрос фактов ");

            return OlapResultConvertor.ToSalesFactsByEmployee(cellSet);
        }

        public IEnumerable<SalesFactInfo> GetFactsFromOlap(DateTime month, IndicatorsByPeriodRpt[] indicatorsByPeriodRpts)
        {
            var cellSet = MdxRunner.Execute(this.GetFactsMdxQuery(month, indicatorsByPeriodRpts), "Запрос фактов ");
            // Maps each lowercased measure name plus "field" to its indicator id, so the converter
            // can turn cube columns back into ids. For example, measure "Sales" becomes the key
            // "salesfield". Two measure names that differ only in case make ToDictionary throw.
            var indicatorIdByField = indicatorsByPeriodRpts.ToDictionary(el => el.measureName.ToLower() + "field", el => el.id);

            return OlapResultConvertor.ToSalesFacts(cellSet, indicatorIdByField);
        }

        /// <summary>
        /// EnableUserViewException is rethrown to the caller. Any other failure while building the
        /// query is logged and surfaces as HTTP 500.
        /// </summary>
        private string GetFactsMdxQuery(DateTime month, IndicatorsByPeriodRpt[] indicatorsByPeriodRpts)
        {
            try
            {
                var originalBuilder = new MdxBuilderFactory().Create();
                // The security decorator wraps the plain query builder with the employee's login, so
                // the facts are limited to what that employee may see in the cube, whoever asks.
                var securityBuilder = new MdxSecurityDecorator(GetEmployeeUserName(), originalBuilder);

                IndicatorsFactMdxBuilder.CreateIndicatorFactsQuery(securityBuilder, month, indicatorsByPeriodRpts);

                return securityBuilder.Build();
            }
            catch (EnableUserViewException exception)
            {
                throw exception;
            }
            catch (Exception exception)
            {
                NLogExt.WebErrorWithStatusCode(logger, string.Format("Ошибка при получении mdx запроса фактов"), exception);

                throw new HttpResponseException(HttpStatusCode.InternalServerError);
            }
        }

        private string GetEmployeeUserName()
        {
            // Reads only the login column. A missing employee and an employee with a null login
            // both lead to the exception below.
            var userName = db.Employees.Where(el => el.id == employee_id).Select(el => el.userName).FirstOrDefault();
            if (userName == null)
            {
                string error = string.Format("Не найден пользователь с id = {0}", employee_id);
                NLogExt.WebError(logger, error);
                throw new Exception(error);
            }
            return userName;
        }

        public void SetEmployeeVariantByMonthToDb(int variant_id)
        {
            // Looks up the row by employee and month only, so there is at most one variant
            // assignment per employee per month.
            var value = db.KpiEmployeeVariantsByMonth.FirstOrDefault(el => el.employee_id == this.employee_id && el.month == this.month);
            if (value == null)
            {
                value = new KpiEmployeeVariantsByMonth() { employee_id = this.employee_id, month = this.month, };
                db.KpiEmployeeVariantsByMonth.Add(value);
            }
            // A variant_id of -1 deletes the assignment. If no row existed, the entity just added
            // is removed again before saving, so nothing is written.
            if (variant_id == -1) db.KpiEmployeeVariantsByMonth.Remove(value); else value.variant_id = variant_id;
            db.SaveChanges();
        }

        public void UpdateSalesPlansInDb(int employee_id, int indicator_id, decimal plan, DateTime month)
        {
            // The parameters hide the fields of the same names, so this writes for any employee
            // and month passed in.
            var value = db.SalesPlans.FirstOrDefault(el => el.employee_id == employee_id && el.indicator_id == indicator_id && el.month == month);
            if (value == null)
            {
                value = new SalesPlans() { employee_id = employee_id, indicator_id = indicator_id, month = month, };
                db.SalesPlans.Add(value);
            }
            // A zero plan deletes the existing row, or discards the one just added; otherwise the
            // plan is overwritten.
            if (plan == 0) db.SalesPlans.Remove(value); else value.plan = plan;
            db.SaveChanges();
        }

        public void UpdateKSPlansInDb(int region_id, int good_id, int indicator_id, decimal plan, DateTime month, string userName)
        {
            // KS plans are keyed by region, good, indicator and month.
            var value = db.KSPlans.FirstOrDefault(ksp => ksp.region_id == region_id && ksp.good_id == good_id && ksp.indicator_id == indicator_id && ksp.month == month);
            if (value == null)
            {
                // hst_datetime is set only on creation; later updates change the plan and userName
                // but keep the original time stamp.
                value = new KSPlan() { region_id = region_id, good_id = good_id, indicator_id = indicator_id, month = month, userName = userName, hst_datetime = DateTime.Now};
                db.KSPlans.Add(value);
            }
            if (plan == 0)
            {
                db.KSPlans.Remove(value);
                value.plan = 0;
            }
            else
            {
                value.plan = plan;
                value.userName = userName;
            }
            db.SaveChanges();
        }

        public IEnumerable<SalesPlansInfo> GetSalesPlansFromDb(int variant_id, bool dispAllparameters)
        {
            // Matrix rows for this month and variant supply each indicator's part.
            var variants = db.KpiMatrix.ByMonth(month).Where(el => el.variant_id == variant_id);

            // The manager shares this db, employee and month, and supplies the employee's own
            // plans and the children's plans, keyed by indicator.
            var kpiVariantDbManager = new BusinessLogic.Managers.KPIVariantsDBManager(db, employee_id, month);

            var sales_plans = kpiVariantDbManager.GetPlans();

            var childPlans = kpiVariantDbManager.GetChildPlans();

            var indicators_by_period = new IndicatorsGetter().ByCurrentUser(db.IndicatorsByPeriodRpt.OnlyWithMeasureName()).WithoutGrowthIndicators().ForPlans();

            IndicatorsByPeriodRpt[] indicators;

            // When true, every indicator from the list above is shown, with part 0 if it is not in
            // the variant. When false, only the indicators in the variant's matrix remain.
            if (dispAllparameters)
            {
                indicators = indicators_by_period.ToArray();
            }
            else
            {
                var indIds = variants.Select(el => el.indicator_id).ToArray();
                indicators = indicators_by_period.Where(el => indIds.Contains(el.id)).ToArray();
            }

            // Facts come from the previous production month, not this.month, and go through the
            // employee-scoped security decorator.
            var sales_facts = GetFactsFromOlap(month.PrevProductionMonth(), indicators);

            // Each LeftJoin keeps every indicator. A missing part, plan or childPlan becomes 0,
            // but a missing fact stays null, so "no fact" differs from a zero fact. For example,
            // an indicator with plan 100 and no cube row yields plan 100 and fact null.
            return indicators.
                LeftJoin(variants, el => el.id, el => el.indicator_id, (ind, variant) => new { indicator_id = ind.id, name = ind.name, part = variant == null ? 0 : variant.value }).
                LeftJoin(
                        sales_plans,
                        el => el.indicator_id, el => el.indicator_id, (indVar, plan) => new { indicator_id = indVar.indicator_id, name = indVar.name, part = indVar.part, plan = plan == null ? 0 : plan.plan }).
                LeftJoin(
                        childPlans, 
                        el => el.indicator_id, 
                        el => el.indicator_id, 
                        (indVarPlan, childPlan) => new { indicator_id = indVarPlan.indicator_id, name = indVarPlan.name, part = indVarPlan.part, plan = indVarPlan.plan,  childPlan= (childPlan == null ? 0 : childPlan.childPlan) }).
                LeftJoin(
                    sales_facts, 
                    el => el.indicator_id, 
                    el => el.id,
                    (indVarPlanChildPlan, fact) => new SalesPlansInfo() { id = indVarPlanChildPlan.indicator_id, name = indVarPlanChildPlan.name, part = indVarPlanChildPlan.part, plan = indVarPlanChildPlan.plan, fact = fact == null ? (decimal?)null : fact.fact, childPlan = indVarPlanChildPlan.childPlan}).
                OrderBy(i => i.name);
        }
    }
}
