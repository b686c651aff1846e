/*
 * Reads and updates salary records, their fines and rewards, and per-indicator salary parameters
 * through one shared database context, saving after each change. Bonus detail rows are built by
 * loading indicators, facts for the salary month and the previous production month, the employee's
 * KPI matrix parts, plans and stored parameters, then left-joining them per indicator. SaveValues
 * turns bonus rows and fines into the salary's calculated bonus, fines, rewards and total amount.
 * IsNeedRecalculate decides from configuration whether a month may still be recalculated. A
 * non-null context must be passed in before any method is called, because every method uses it.
 */
using DashboardModels.Models.KPI;
using DashboardModels.Models.SalaryInfo;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using Dashboard.BusinessLogic.Interfaces;
using Dashboard.DB;
using Dashboard.DB.Models;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelExt;
using LinqExtIn;
using ServicesExt;
using SystemExt;

namespace Dashboard.BusinessLogic.Managers
{
    public class SalaryDataManager
    {
        /// <summary>
        /// Shared by every method; each mutating method calls SaveChanges here, so it also saves
        /// any other pending changes tracked by this same context.
        /// </summary>
        private DashboardDB _db { get; set; }
        private DateTime salaryMonth { get; set; }
        private Employee currentEmploye { get; set; }
        private bool canEditSalary { get; set; }

        public SalaryDataManager(DashboardDB db = null)
        {
            _db = db;
        }

        /// <summary>
        /// The salary must be an entity tracked by _db, otherwise SaveChanges will not persist the
        /// two assignments.
        /// </summary>
        public void SetStaticAndBonusPart(Salary salary, decimal staticPart, decimal bonusPart)
        {
            salary.staticPart = staticPart;
            salary.bonusPart = bonusPart;

            _db.SaveChanges();
        }

        public Salary GetSalaryByID(int salary_id)
        {
            return _db.Salary.FirstOrDefault(s => s.id == salary_id);
        }

        public Salary GetSalaryByEmployeeAndMonth(int employe_id, DateTime month)
        {
            // Returns null when no row matches; month is compared as an exact DateTime, time part
            // included.
            return _db.Salary.FirstOrDefault(s => s.employee_id == employe_id & s.month == month);
        }

        public FinesDetailInfo[] GetFinesDetails(Salary currentSalary) 
        {
            // Yields an empty array when the salary has no fine rows; a null salary throws.
            return _db.SalaryFines.Where(el => el.salary_id == currentSalary.id).Select(el => new FinesDetailInfo { id = el.id, name = el.fineName, value = el.fineValue }).ToArray();
        }

        public void SaveValues(Salary currentSalary, IEnumerable<BonusDetailInfo> rows, IEnumerable<FinesDetailInfo> finesDetails)
        {
            // Each row's share is taken of the sum of all rows' bonusSum, not of its own, e.g.
            // bonusSum 1000 and 500 give 1500, and totalBonus 80 and 50 give 1500*80/100 +
            // 1500*50/100 = 1200 + 750 = 1950; empty rows give 0.
            var TotalRowsSum = rows.Sum(row => row.bonusSum);

            currentSalary.bonusPartCalculates = rows.Sum(row => (TotalRowsSum * row.totalBonus) / 100);

            // Values are signed: negatives are fines and positives rewards, so -200, 300 and 0
            // give a net 100, finesSum -200 and rewardSum 300; zero entries fall in neither split.
            var currentFinesSum = finesDetails.Sum(el => el.value);
            currentSalary.finesAndRewardSum = currentFinesSum;

            currentSalary.finesSum = finesDetails.Where(el => el.value < 0).Sum(el => el.value);
            
            currentSalary.rewardSum = finesDetails.Where(el => el.value > 0).Sum(el => el.value);

            SalaryCalculator calculator = new SalaryCalculator();

            // The net fines-and-rewards sum is passed, not the two split sums, together with the
            // static part and the bonus just computed.
            currentSalary.amount = calculator.CalculateTotalAmount(currentSalary.staticPart, currentSalary.bonusPartCalculates, currentFinesSum);

            _db.SaveChanges();
        }

        /// <summary>
        /// salary_id is not checked against existing salaries before the insert.
        /// </summary>
        public void AddFine(int salary_id, string name, decimal value) 
        {
            _db.SalaryFines.Add(new SalaryFines()
            {
                salary_id = salary_id,
                fineName = name,
                fineValue = value
            });

            _db.SaveChanges();
        }

        /// <summary>
        /// salaryFine must be tracked by _db, as returned by GetSalaryFineFromDb, for the edit to
        /// be saved.
        /// </summary>
        public void EditFine(SalaryFines salaryFine, string name, decimal value) 
        {
            salaryFine.fineName = name;
            salaryFine.fineValue = value;

            _db.SaveChanges();
        }

        public void DeleteFine(SalaryFines salaryFine) 
        {
            _db.SalaryFines.Remove(salaryFine);
            _db.SaveChanges();
        }

        /// <summary>
        /// Throws HttpException with status 404 instead of returning null, so request handlers can
        /// surface a not-found response.
        /// </summary>
        public SalaryFines GetSalaryFineFromDb(int id)
        {
            var editSalaryFine = _db.SalaryFines.FirstOrDefault(s => s.id == id);

            if (editSalaryFine == null)
                throw new HttpException(404, String.Format("Редактируемый элемент (штраф id = {0}) не найден", id));

            return editSalaryFine;
        }

        /// <summary>
        /// Returns a deferred query, so each enumeration or First call runs it again against the
        /// database.
        /// </summary>
        public IQueryable<SalaryIndicatorParametrs> GetSalaryIndicatorParametrsBySalaryId(int salary_id)
        {
            return _db.SalaryIndicatorParametrs.Where(el => el.salary_id == salary_id);
        }

        /// <summary>
        /// Upsert: a missing parameter row for this indicator and salary is created first, leaving
        /// its other fields, such as payedMax, at their defaults.
        /// </summary>
        public void SetToLower(int indicator_id, int salary_id, bool toLower)
        {
            var param = _db.SalaryIndicatorParametrs.FirstOrDefault(el => el.indicator_id == indicator_id && el.salary_id == salary_id);

            if (param == null) 
            {
                param = new SalaryIndicatorParametrs() { indicator_id = indicator_id, salary_id = salary_id };

                _db.SalaryIndicatorParametrs.Add(param);
            }

            param.toLower = toLower;
            
            _db.SaveChanges();
        }

        public void SetPayedMaxPercentByPrevMonth(int salary_id, int prev_salary_id)
        {
            var salaryParameters = GetSalaryIndicatorParametrsBySalaryId(prev_salary_id);

            var editSalaryParameters = GetSalaryIndicatorParametrsBySalaryId(salary_id);

            var editSalaryParametersIndicatorIds = editSalaryParameters.Select(el => el.indicator_id);
            var salaryParametersIndicatorIds = salaryParameters.Select(el => el.indicator_id);

            // Only indicators present in both months are copied; the ids are materialised before
            // the loop. With previous ids 1, 2, 3 and current ids 2, 3, 4, payedMax is copied for
            // 2 and 3, while 4 keeps its value and 1 is not created.
            foreach (int indicator_id in editSalaryParametersIndicatorIds.Intersect(salaryParametersIndicatorIds).ToArray())
            {
                var prevPayedMax = salaryParameters.First(el => el.indicator_id == indicator_id).payedMax;

                // First returns the tracked entity, so this assignment is persisted by the
                // SaveChanges below.
                editSalaryParameters.First(el => el.indicator_id == indicator_id).payedMax = prevPayedMax;
            }

            _db.SaveChanges();
        }

        /// <summary>
        /// Same upsert as SetToLower but for payedMax; a newly created row keeps its default
        /// toLower.
        /// </summary>
        public void SetPayedMaxPercent(int salary_id, int indicator_id, decimal value)
        {
            var param = _db.SalaryIndicatorParametrs.FirstOrDefault(el => el.indicator_id == indicator_id && el.salary_id == salary_id);

            if (param == null) 
            {
                param = new SalaryIndicatorParametrs() { indicator_id = indicator_id, salary_id = salary_id };

                _db.SalaryIndicatorParametrs.Add(param);
            }

            param.payedMax = value;
            
            _db.SaveChanges();
        }

        public void AddSalary(Salary salary)
        {
            _db.Salary.Add(salary);

            _db.SaveChanges();
        }

        /// <summary>
        /// Stays a query ordered by id, so JoinBonusDetailsData can compose further ordering and
        /// filtering onto it.
        /// </summary>
        public IOrderedQueryable<IndicatorsByPeriodRpt> GetIndicators()
        {
            return _db.IndicatorsByPeriodRpt
                    .OnlyWithMeasureName()
                    .ForPlans()
                    .WithoutIncrement()
                    .OrderBy(el => el.id);
        }

        public KpiMatrix[] GetVariantParts(int employee_id, DateTime month)
        {
            // No variant assigned for that month yields an empty array, which in turn makes
            // GetBonusDetails return no rows.
            var employeeVariant = _db.KpiEmployeeVariantsByMonth.FirstOrDefault(el => el.employee_id == employee_id && el.month == month);
            if (employeeVariant == null)
                return new KpiMatrix[] { };

            return _db.KpiMatrix.Where(el => el.variant_id == employeeVariant.variant_id && el.month == month).ToArray();
        }

        public BonusDetailInfo[] GetBonusDetails(Salary salary, IKPIDataProvider kpiDataProvider, KPIVariantsDBManager kpiVariantsDBManager)
        {
            // The query is enumerated here for the fact lookups and again inside the join.
            var indicators = GetIndicators();

            var indicatorsArr = indicators.ToArray();
            var factsCurrent = kpiDataProvider.GetFactsFromOlap(salary.month, indicatorsArr).ToArray();
            // Previous-period facts come from PrevProductionMonth of the salary month, for the
            // same indicator set.
            var factsPrev = kpiDataProvider.GetFactsFromOlap(salary.month.PrevProductionMonth(), indicatorsArr).ToArray();

            var salaryIndicatorParameters = GetSalaryIndicatorParametrsBySalaryId(salary.id);

            // Matrix parts decide which indicators appear at all in the result.
            var variantParts = GetVariantParts(salary.employee_id, salary.month);

            var plans = kpiVariantsDBManager.GetPlans().ToArray();

            return JoinBonusDetailsData(indicators, variantParts, plans, factsCurrent, factsPrev, salaryIndicatorParameters);
        }

        private static BonusDetailInfo[] JoinBonusDetailsData(IQueryable<IndicatorsByPeriodRpt> indicators, 
                                                              KpiMatrix[] variantParts,
                                                              IEnumerable<SalesPlans> plans,
                                                              IEnumerable<SalesFactInfo> facts,
                                                              IEnumerable<SalesFactInfo> prevFacts,
                                                              IEnumerable<SalaryIndicatorParametrs> salaryIndicatorParameters)
        {
            var indicatorsWithParts = variantParts.Select(el => el.indicator_id).ToArray();

            // Indicators are sorted by name and restricted to those with a variant part, then
            // joined in turn to parts, plans, current facts, previous facts and stored parameters.
            // Any missing match, or a fact without a value, becomes 0, and toLower becomes false.
            // factPercent is fact against plan, e.g. 150 of 200 gives 75, and 0 when the plan is
            // 0. factPercentPrev is current against previous, e.g. 150 against 120 gives 125, and
            // 0 when the previous fact is 0. Percentages and facts are rounded to 2 decimals.
            return LinqExt.LeftJoin(
                         indicators.OrderBy(i => i.name).Where(el => indicatorsWithParts.Contains(el.id)),
                         variantParts,
                         el => el.id,
                         el => el.indicator_id,
                    (ind, variant) => new { indicator_id = ind.id, name = ind.name, part = variant == null ? 0 : variant.value }
                )
                .LeftJoin(
                         plans,
                         el => el.indicator_id,
                         el => el.indicator_id,
                    (indVar, plan) => new { indicator_id = indVar.indicator_id, name = indVar.name, part = indVar.part, plan = plan == null ? 0 : plan.plan }
                )
                .LeftJoin(
                         facts, el => el.indicator_id,
                         el => el.id,
                    (indVarPlan, fact) => new { indicator_id = indVarPlan.indicator_id, name = indVarPlan.name, bonus = indVarPlan.part, plan = indVarPlan.plan, factCurrent = fact == null ? 0 : (fact.fact.HasValue ? fact.fact.Value : 0) }
                )
                .LeftJoin(
                         prevFacts, el => el.indicator_id,
                         el => el.id,
                    (indVarPlanFact, prevFact) => new { indicator_id = indVarPlanFact.indicator_id, name = indVarPlanFact.name, bonus = indVarPlanFact.bonus, plan = indVarPlanFact.plan, factCurrent = indVarPlanFact.factCurrent, factPrev = prevFact == null ? 0 : (prevFact.fact.HasValue ? prevFact.fact.Value : 0) }
                )
                .LeftJoin(
                         salaryIndicatorParameters, el => el.indicator_id,
                         el => el.indicator_id,
                    (indVarPlanFactPrevFact, salaryIndicatorParameter) =>
                        new
                        {
                            indicator_id = indVarPlanFactPrevFact.indicator_id,
                            name = indVarPlanFactPrevFact.name,
                            bonus = indVarPlanFactPrevFact.bonus,
                            plan = indVarPlanFactPrevFact.plan,
                            factCurrent = indVarPlanFactPrevFact.factCurrent,
                            factPrev = indVarPlanFactPrevFact.factPrev,
                            payedMax = salaryIndicatorParameter == null ? 0 : salaryIndicatorParameter.payedMax,
                            toLower = salaryIndicatorParameter != null && salaryIndicatorParameter.toLower
                        }
                )
                .Select(el => new BonusDetailInfo()
                {
                    indicator_id = el.indicator_id,
                    name = el.name,
                    bonus = el.bonus,
                    payedMax = el.payedMax,
                    plan = el.plan,
                    factCurrent = Math.Round(el.factCurrent, 2),
                    factPercent = el.plan == 0 ? 0 : Math.Round((el.factCurrent / el.plan) * 100, 2),
                    factPrev = Math.Round(el.factPrev, 2),
                    factPercentPrev = el.factPrev == 0 ? 0 : Math.Round((el.factCurrent / el.factPrev) * 100, 2),
                    toLower = el.toLower
                })
                .ToArray();
        }

        public bool IsNeedRecalculate(DateTime date)
        {
            // Configuration is resolved on every call through InjectionHelper.
            var configurationManager = InjectionHelper.Resolve<IConfigurationManager>();

            // A period of -1 allows recalculation for any date.
            if (configurationManager.MotivationCalcPeriod == -1)
            {
                return true;
            }

            var todayDate = DateTime.Now;

            // True for dates in the current month, or for a date where IsPrevMonth holds while
            // today's day is within the period. With a period of 5, such a date is allowed on the
            // 4th and refused on the 6th.
            return todayDate.BeginOfMonth() == date.BeginOfMonth() ||
                   (date.IsPrevMonth() && todayDate.Day <= configurationManager.MotivationCalcPeriod);
        }
    }
}
