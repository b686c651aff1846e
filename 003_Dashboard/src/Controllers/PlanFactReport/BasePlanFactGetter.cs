/*
 * Builds per-employee plan and fact figures for a report as string dictionaries keyed by employee
 * id. Plans come from the SalesPlans table: each monthly plan becomes a daily rate, is laid over
 * the requested range month by month as ElementaryPlan pieces, and is then grouped into report
 * periods by a period determiner. Facts come from an OLAP cube through an MDX query. Its rows are
 * the employees' security members, and it has no rows axis when every employee is top-level; row
 * captions are mapped back to employees through the MDX filter tables. Subclasses first call
 * GetEmployeesWithoutPlanFactByPeriods to create zeroed entries, then AttachPlans and/or
 * AttachFacts fill them, and the attach methods need those entries to exist.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using Dashboard.Controllers.Reports;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using Dashboard.OLAP.DAL;
using Dashboard.OLAP.DAL.Security;
using Dashboard.OLAP.Mdx;
using Dashboard.Views.PlanFactReport;
using DashboardModels.Models.KPI;
using Microsoft.AnalysisServices.AdomdClient;
using NLog;
using OLAP.Mdx;
using OLAP.Mdx.Common;
using OLAP.Mdx.MdxElements;
using ServicesExt;
using SystemExt;
using SystemExt.Collections.Generic;
using WebGrease.Css.Extensions;
using Employee = Dashboard.DB.Models.Employee;
using MdxHelper = OLAP.Mdx.MdxHelper;
using MdxHierarchy = OLAP.Mdx.MdxElements.MdxHierarchy;

/*
 * Реализация для календарных месяцев : Базовый класс 
 */

namespace Dashboard.Controllers.PlanFactReport
{
    public abstract class BasePlanFactGetter : BaseController
    {
        static readonly Logger logger = LogManager.GetLogger(typeof (BasePlanFactGetter).Name);

        /// <summary>
        /// Loads every plan row of the indicator for the given employees and trims it to the range
        /// with ByRange before the per-employee calculation.
        /// </summary>
        public IEnumerable<PlanFactDataInfo> GetPlans(int indicator, Employee[] employees, Range<DateTime> dateRange,
                                                      PeriodType periodType, bool byPeriods)
        {
            var employeeIds = employees.Select(el => el.id).ToArray();
            // Without a per-period split, the period type passed in is ignored and CalendarMonth13
            // always chooses the determiner.
            if (byPeriods == false)
                periodType = PeriodType.CalendarMonth13;
            var plans = db.SalesPlans
                          .Where(el => el.indicator_id == indicator)
                          .Where(el => employeeIds.Contains(el.employee_id))
                          .ToArray();
            plans = plans.ByRange(dateRange);
            return CalcEmployeePlans(dateRange, periodType, employees, plans);
        }

        /// <summary>
        /// Returns the plans of every employee in the array, including employees with no plan rows;
        /// their pieces carry a daily rate of 0.
        /// </summary>
        public static PlanFactDataInfo[] CalcEmployeePlans(Range<DateTime> dateRange,
                                                                       PeriodType periodType, Employee[] employees, IEnumerable<SalesPlans> salesPlans)
        {
            // Map of employee id to month date to plan amount, filled from the rows before any
            // period math.
            var emloyeePlans = new Dictionary<int, Dictionary<DateTime, decimal>>();

            foreach (var plan in salesPlans)
            {
                var emplId = plan.employee_id;
                if (!emloyeePlans.ContainsKey(emplId))
                    emloyeePlans.Add(emplId, new Dictionary<DateTime, decimal>());
                var date = plan.month;
                // Only one plan per employee and month is allowed: a second row for the same month
                // is logged and stops the whole calculation with an exception.
                if (!emloyeePlans[emplId].ContainsKey(date))
                    emloyeePlans[emplId].Add(date, 0);
                else
                {
                    var message =
                        string.Format("В планах для {2} employee_id ={0} уже есть запись для месяца = {1}",
                                      emplId, date, plan.Employee.name);
                    logger.Info(message);
                    throw new Exception(message);
                }
                emloyeePlans[emplId][date] = plan.plan;
            }

            // The determiner chosen by period type turns the per-month pieces into report periods
            // via ByPeriods.
            var determiner = DetermineThePeriod.DeterminePeriod(periodType);

            var res = new List<PlanFactDataInfo>();
            var planFactCalcFabric = new PlanFactPeriodCalcFabric();
            foreach (var emploeeId in employees.Select(el => el.id).ToArray())
            {
                // The Production strategy is used for every employee, whatever the period type.
                var calc = planFactCalcFabric.Create(TypePlan.Production);
                var monthistPlans = emloyeePlans.ContainsKey(emploeeId)
                                        ? emloyeePlans[emploeeId]
                                        : new Dictionary<DateTime, decimal>();

                // The pieces are built per employee because each one has its own month-to-amount
                // map.
                var memoryPeriod = GetElementaryPlanPeriods(dateRange, calc, monthistPlans);
                var plan = determiner.ByPeriods(dateRange, emploeeId, memoryPeriod);
                res.AddRange(plan);
            }

            // Rounding happens once, after grouping, so each period sums unrounded daily pieces.
            foreach (var el in res)
            {
                el.value = Math.Round(el.value, 2);
            }
            return res.ToArray();
        }

        /// <summary>
        /// Walks the range one month piece at a time; each piece records where it starts, how many
        /// range days fall in that month and the month's plan divided by the month's day count.
        /// </summary>
        static List<ElementaryPlan> GetElementaryPlanPeriods(Range<DateTime> dateRange,
                                                              CurrentAccountingType planFactStrategy,
                                                              Dictionary<DateTime, decimal> salesPlans)
        {
            var listElementaryPlanPeriod = new List<ElementaryPlan>();

            // Month start to (start of the next month, days in the month) as the strategy counts
            // months; each visited month must be in this map or the lookup below throws.
            Dictionary<DateTime, Tuple<DateTime, int>> datesByCalendersMonths = planFactStrategy.GetDatesMonths(dateRange);

            var tempDate = dateRange.StartValue;
            // The end is made exclusive by adding a day so that the last day of the range is
            // counted.
            var end = dateRange.EndValue.AddDays(1);
            while (tempDate < end)
            {
                var dateKey = planFactStrategy.GetCurrentMonthBegin(tempDate);
                var monthByCalendars = datesByCalendersMonths[dateKey];
                var nextMonth = monthByCalendars.Item1;

                // Days from the current date to the next month start or to the range end,
                // whichever comes first. For example, if the range is 10 Jan–20 Feb (end 21 Feb)
                // and the January entry is (1 Feb, 31), the first piece covers 22 days. A January
                // plan of 3100 then gives 100 per day.
                var countDay = ((end > nextMonth ? nextMonth : end) - tempDate).Days;
                var memoryPeriod = new ElementaryPlan
                                       {
                                           Date = tempDate,
                                           CountDayInThisPeriod = countDay,
                                           PlanByDay = 0
                                       };

                // Plans are found only when stored under the same month-start date the strategy
                // returns; otherwise the piece keeps a rate of 0.
                if (salesPlans.ContainsKey(dateKey))
                {
                    var countDaysInCurrentMonith = monthByCalendars.Item2;
                    memoryPeriod.PlanByDay = salesPlans[dateKey]/countDaysInCurrentMonith;
                }

                listElementaryPlanPeriod.Add(memoryPeriod);
                // The next piece starts at the next month's first day, so only the first piece can
                // start mid-month.
                tempDate = nextMonth;
            }
            return listElementaryPlanPeriod;
        }

        /// <summary>
        /// Picks a plan-type strategy from the user's role name and throws when the user has no
        /// role entry.
        /// </summary>
        private static CurrentAccountingType GetPlanFactCalcStrategy(Dictionary<string, string> mapUserRoles,
                                                                       string userName,
                                                                       PlanFactPeriodCalcFabric planFactCalcFabric)
        {
            if (!mapUserRoles.ContainsKey(userName))
                throw new Exception("Для пользователя " + userName + " не назначена роль");
            TypePlan typePlan = PlanFactPeriodCalcFabric.IdentifyPlanType(mapUserRoles[userName]);
            return planFactCalcFabric.Create(typePlan);
        }

        /// <summary>
        /// Subclasses build the full per-employee dictionary of name, plans and/or facts.
        /// </summary>
        public abstract Dictionary<int, Dictionary<string, string>>
            GetPlanFactInfo(int indicator, Employee[] employees,
                            Range<DateTime> dateRange, PeriodType periodType, bool byPeriods);

        /// <summary>
        /// Makes the skeleton that AttachPlans and AttachFacts fill. Each employee gets "name" and,
        /// per period, "plan"/"fact" set to "0", with the period index appended when byPeriods is
        /// set. With three periods, plans and facts, the keys are name, plan0, fact0, plan1, fact1,
        /// plan2 and fact2.
        /// </summary>
        public static Dictionary<int, Dictionary<string, string>>
            GetEmployeesWithoutPlanFactByPeriods(IEnumerable<Employee> employees, Range<DateTime> dateRange,
                                                 PeriodType periodType, bool byPeriods, bool isPlans, bool isFacts)
        {
            var planFactDictionary = new Dictionary<int, Dictionary<string, string>>();
            var dates = dateRange.SplitByPeriodType(periodType);
            employees.ForEach(el =>
            {
                Dictionary<string, string> employeeData;
                if (!planFactDictionary.TryGetValue(el.id, out employeeData))
                {
                    employeeData = new Dictionary<string, string>();
                    planFactDictionary.Add(el.id, employeeData);
                }

                // A repeated employee reuses its existing entry, but adding "name" a second time
                // throws.
                employeeData.Add("name", el.FIO());

                for (var i = 0; i < dates.Length; i++)
                {
                    var planKey = "";
                    if (isPlans)
                    {
                        // Without byPeriods every iteration yields the same key, and the
                        // ContainsKey check keeps it to one entry.
                        planKey = "plan" + (byPeriods ? i.ToString() : "");
                        if (!employeeData.ContainsKey(planKey))
                            employeeData.Add(planKey, "0");
                    }

                    if (isFacts)
                    {
                        planKey = "fact" + (byPeriods ? i.ToString() : "");
                        if (!employeeData.ContainsKey(planKey))
                            employeeData.Add(planKey, "0");
                    }
                }
            });

            return planFactDictionary;
        }

        /// <summary>
        /// Plans overwrite the "0" placeholders. The indexer throws if a returned id has no entry,
        /// so the employees must match those used for the skeleton.
        /// </summary>
        public void AttachPlans(Dictionary<int, Dictionary<string, string>> planFactDictionary, int indicator, Employee[] employees,
                                Range<DateTime> dateRange, PeriodType periodType, bool byPeriods)
        {
            var plans = GetPlans(indicator, employees, dateRange, periodType, byPeriods);
            plans.ForEach(el =>
            {
                var empData = planFactDictionary[el.id];
                // The determiner's dateIndex must match the index used for the skeleton keys, or a
                // new key is added beside the placeholder.
                var key = "plan" + (byPeriods ? el.dateIndex : "");
                empData[key] = el.value.ToString(CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// Facts are added to the current value, which is parsed back from the invariant-culture
        /// string, so the skeleton must already hold the key.
        /// </summary>
        public void AttachFacts(Dictionary<int, Dictionary<string, string>> planFactDictionary, int indicator, Employee[] employees,
                                Range<DateTime> dateRange, PeriodType periodType, bool byPeriods)
        {
            var facts = GetFactsFromOlap(employees, dateRange, indicator, periodType, byPeriods);
            facts.ForEach(el =>
            {
                var empData = planFactDictionary[el.id];
                var key = "fact" + (byPeriods ? el.dateIndex : "");
                // An employee's facts may come in several rows (one per data filter); they add up.
                empData[key] = (decimal.Parse(empData[key], CultureInfo.InvariantCulture) + el.value).ToString(CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// Runs the MDX query against the "olap" connection string and turns the cell set into
        /// PlanFactDataInfo rows, split by period or not as the query was built.
        /// </summary>
        public IEnumerable<PlanFactDataInfo> GetFactsFromOlap(Employee[] employees, Range<DateTime> dateRange, int indicator_id,
                                                           PeriodType periodType, bool byPeriods)
        {
            var query = GetFactsMdxQuery(employees, dateRange, indicator_id,
                           periodType, byPeriods);
            logger.Info(query);
            var connection = ConfigurationManager.ConnectionStrings["olap"].ConnectionString;
            var cs = MdxExecutor.RunMdx(query, connection);

            return byPeriods ? ParseFactsFromOlapByPeriods(employees, cs) : ParseFactsFromOlap(employees, cs);
        }

        /// <summary>
        /// Each column is one period, so its position becomes dateIndex.
        /// </summary>
        IEnumerable<PlanFactDataInfo> ParseFactsFromOlapByPeriods(Employee[] employees, CellSet cs)
        {
            var columns = cs.Axes[0].Set.Tuples;
            var res = new List<PlanFactDataInfo>();
            // In the director case the query has no rows axis, and all cells go to the first
            // employee.
            if (IsDirector(employees))
            {
                for (var i = 0; i < columns.Count; i++)
                {
                    var fact = new PlanFactDataInfo
                    {
                        id = employees[0].id,
                        dateIndex = i.ToString(),
                        value = cs.ToDecimal(i)
                    };
                    res.Add(fact);
                }
            }
            else
            {
                var dict = GetEmployeDict(employees);
                var rows = cs.Axes[1].Set.Tuples;
                for (var j = 0; j < rows.Count; j++)
                {
                    // The row caption is a hierarchy value name and is translated to a user name;
                    // an unmapped caption throws.
                    var username = dict[rows[j].Members[0].Caption];

                    for (var i = 0; i < columns.Count; i++)
                    {
                        var id = employees.ByUserName(username)
                                          .id;
                        var fact = new PlanFactDataInfo
                        {
                            id = id,
                            dateIndex = i.ToString(),
                            value = cs.ToDecimal(i, j)
                        };
                        res.Add(fact);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Reads one total per employee; with no date columns, cell i belongs to row i.
        /// </summary>
        IEnumerable<PlanFactDataInfo> ParseFactsFromOlap(Employee[] employees, CellSet cs)
        {
            var director = IsDirector(employees);
            // The director query has only a columns axis, so the tuples are read from axis 0.
            var membersAxes = director ? 0 : 1;
            var tuples = cs.Axes[membersAxes].Set.Tuples;
            var dict = GetEmployeDict(employees);
            var res = new List<PlanFactDataInfo>();
            // One figure, cell 0, is booked to the first employee.
            if (director)
            {
                var fact = new PlanFactDataInfo
                {
                    id = employees[0].id,
                    value = cs.ToDecimal(0)
                };
                res.Add(fact);
            }
            else
            {
                for (int i = 0; i < tuples.Count; i++)
                {
                    var username = dict[tuples[i].Members[0].Caption];
                    var id = employees.ByUserName(username)
                                      .id;
                    var fact = new PlanFactDataInfo
                    {
                        id = id,
                        value = cs.ToDecimal(i)
                    };
                    res.Add(fact);
                }
            }
            return res;
        }

        /// <summary>
        /// Maps each employee-hierarchy value name, as it appears as an OLAP member caption, to the
        /// user name of the employee whose MDX filter points at that value.
        /// </summary>
        Dictionary<string, string> GetEmployeDict(Employee[] employees)
        {
            var hierarchyValues = InjectionHelper.Resolve<IMdxSecurityProvider>()
                .GetMdxSecuriryValue(db);

            var mdxFilters = MdxFiltersByEmployees();

            // First join: the employee to its filters by user name; second join: the filter's
            // (value id, hierarchy id) to the security provider's hierarchy values, to pick up the
            // value name.
            return employees.Join(mdxFilters, el => el.userName, el => el.userName,
                (employee, filters) => new
                {
                    userName = employee.userName,
                    hierarchyValueId = filters.hierarchyValueId,
                    hierarchyId = filters.hierarchyId
                })
                .Join(hierarchyValues, el => new { el.hierarchyValueId, el.hierarchyId },
                el => new { hierarchyValueId = el.id, hierarchyId = el.hierarchyId },
                (inner, outer) => new
                {
                    value = outer.name,
                    userName = inner.userName
                }
                )
                .ToDistinctDictionary(el => el.value, el => el.userName);
        }

        /// <summary>
        /// MDX filters on hierarchies flagged as employee hierarchies; the result stays a deferred
        /// query.
        /// </summary>
        IQueryable<MdxFilter> MdxFiltersByEmployees()
        {
            // The ids are loaded into an array first so that Contains can be used in the filter
            // query.
            var employeeHierarhies =
                db.MdxHierarchy.Where(mh => mh.isEmployeeHierarhy).Select(mh => mh.id)
                    .ToArray();

            return db.mdxFilters
                .Where(el => employeeHierarhies.Contains(el.hierarchyId));
        }

        /// <summary>
        /// True when no employee has a parent; All returns true for an empty array, so an empty
        /// list takes the director path too.
        /// </summary>
        bool IsDirector(Employee[] emploees)
        {
            return emploees.All(e => !e.parent_id.HasValue);
        }

        /// <summary>
        /// Builds the fact query for the indicator's measure. With byPeriod the columns hold the
        /// range of period members combined with the measure; otherwise the measure alone is the
        /// column and the date range goes into the WHERE clause.
        /// </summary>
        string GetFactsMdxQuery(Employee[] emploees, Range<DateTime> dateRange, int indicatorId, PeriodType periodType,
                                        bool byPeriod)
        {
            var mdx = GetMdxBuilder(emploees);
            var indicator = db.IndicatorsByPeriodRpt.ById(indicatorId);

            var measure = new MdxMeasureElement(indicator.measureName);
            if (byPeriod)
            {
                var measureOfPeriodType = RallerioMeasures.PeriodTypeMesuareName(periodType);
                
                // Converts a date into the member value for the period level; a period type
                // missing from this map makes the indexer throw.
                var mdxFunc = DateMdxHelper.GetMdxDateValue[periodType];
                var periodStart = mdxFunc(dateRange.StartValue);
                var periodEnd = mdxFunc(dateRange.EndValue);

                var periodRange = new MdxRangeElement(
                        new MdxHierarchy(measureOfPeriodType).Value(periodStart),
                        new MdxHierarchy(measureOfPeriodType).Value(periodEnd)
                    );
                mdx.Columns(
                    new TypedMdxElement(
                            new UnionMdxElement(
                                periodRange,
                                measure
                                ))
                    );
            }
            else
            {
                // Without periods, the date range only slices the data, giving one cell per row.
                var whereDateRange = MdxHelper.GetWhereDateRange(dateRange);
                mdx.Columns(new TypedMdxElement(measure))
                    .Where(new[] { whereDateRange });
            }

            return mdx.Build();
        }

        /// <summary>
        /// Starts a query on the "Dashboard" cube. For top-level employees it adds no rows, which
        /// matches the single-row parsing in the director case.
        /// </summary>
        IMdxBuilder GetMdxBuilder(Employee[] emploees)
        {
            var mdx = InjectionHelper.Resolve<IMdxBuilderFactory>().Create();
            mdx.Cube("Dashboard");
            if (IsDirector(emploees)) return mdx;
            var usernames = emploees.Select(el => el.userName);

            var provider = InjectionHelper.Resolve<IMdxSecurityProvider>();
            // Only the filters of the requested user names are handed to the security provider,
            // which returns the row members.
            var employeesMfx = MdxFiltersByEmployees().Where(el => usernames.Contains(el.userName));
            var securityEmployees = (provider.AdditionalWhere(db, employeesMfx))
                .ToArray();
            // With no members found, one element on the [Ent Contacts].[Full Name] hierarchy keeps
            // the rows axis from being empty.
            if (!securityEmployees.Any())
            {
                securityEmployees = new[]
                {
                    new MdxValueElement(new MdxHierarchy("[Ent Contacts].[Full Name]"), "", null)
                };
            }
            // NON EMPTY drops rows without data, so those employees keep their "0" fact
            // placeholders.
            mdx.Rows(
                new MdxNonEmpty(new TypedMdxElement(securityEmployees))
                );
            return mdx;
        }
    }
}
