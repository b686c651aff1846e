/*
 * Chooses the date arithmetic for the plan-versus-fact report. PlanFactPeriodCalcFabric maps a
 * role to a plan type (Manager to production months, the other listed roles to calendar months),
 * and a plan type to a month creator or to a CurrentAccountingType that finds a month's start and
 * splits a date range into months. DetermineThePeriod maps the chart's periodicity to a
 * DividedByPeriods subclass. Its ByPeriods walks a date range and totals the daily values of
 * stored plan segments into one chart point per display period. The subclasses shown differ only
 * in GetEndPeriod, which gives the last day of a period starting on a given date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dashboard.DB.Models;
using Role = Dashboard.Models.DashboardRoles;
using Dashboard.Views.PlanFactReport;
using DashboardModels.Models;
using DashboardModels.Models.KPI;
using OLAP.Mdx.Common;
using SystemExt;

namespace Dashboard.Controllers.PlanFactReport
{
    //Фабрика для обработки данных в зависимости от типа плана
    public class PlanFactPeriodCalcFabric
    {
        /// <summary>
        /// Created lazily by Create and then reused, so one fabric hands out a single instance per
        /// plan type, and with it that instance's cached month table.
        /// </summary>
        private CurrentAccountingType calendarPlanType;
        private CurrentAccountingType productionPlanType;

        /// <summary>
        /// Unlike Create, this returns a new creator on every call. An unknown plan type throws
        /// ArgumentException.
        /// </summary>
        public static CreatorMonthByType IdentifyCreateMonth(TypePlan typePlan)
        {
            switch (typePlan)
            {
                case TypePlan.Calendar:
                    return new CreateCalendarMonth();
                case TypePlan.Production:
                    return new CreateProductionMonth();
                default:
                    throw new ArgumentException("Пришло неожиданное значение типа плана " + typePlan);
            }
        }

        public CurrentAccountingType Create(TypePlan typePlan)
        {
            switch (typePlan)
            {
                case TypePlan.Calendar:
                    calendarPlanType = calendarPlanType ?? new Calendar();
                    return calendarPlanType;
                case TypePlan.Production:
                    productionPlanType = productionPlanType ?? new Production();
                    return productionPlanType;
                default:
                    throw new ArgumentException("Пришло неожиданное значение типа плана " + typePlan);
            }
        }

        /// <summary>
        /// Any role string not listed, including null, falls to the default branch and throws.
        /// </summary>
        public static TypePlan IdentifyPlanType(string role)
        {
            switch (role)
            {
                case Role.Manager:
                    return TypePlan.Production; //Производственные месяцы
                case Role.Administrator:
                case Role.Director:
                case Role.FirstHierarchyLevel:
                case Role.SmallAdmin:
                    return TypePlan.Calendar; //Календарные месяцы
                default:
                    throw new ArgumentException("Пришло неожиданное значение роли '" + role + "'");
            }
        }
    }

    public abstract class CurrentAccountingType
    {
        public abstract DateTime GetCurrentMonthBegin(DateTime date);

        /// <summary>
        /// Filled on the first GetDatesMonths call and then kept for the object's lifetime.
        /// </summary>
        private Dictionary<DateTime, Tuple<DateTime, int>> _datesMonths;

        /// <summary>
        /// The first call computes the table for its range, and every later call returns that same
        /// dictionary whatever range it is given.
        /// </summary>
        public Dictionary<DateTime, Tuple<DateTime, int>> GetDatesMonths(Range<DateTime> dateRange)
        {
            if (_datesMonths == null)
            {
                _datesMonths = _GetDatesMonths(dateRange);
            }
            return _datesMonths;
        }

        protected abstract Dictionary<DateTime, Tuple<DateTime, int>> _GetDatesMonths(Range<DateTime> dateRange
            );
    }

    //Класс работы с календарными месяцами
    public class Calendar : CurrentAccountingType
    {
        public override DateTime GetCurrentMonthBegin(DateTime date)
        {
            return date.BeginOfMonth();
        }

        protected override Dictionary<DateTime, Tuple<DateTime, int>> _GetDatesMonths(Range<DateTime> dateRange)
        {
            return DateTimeRangeExt.GetDatesByCalendersMonths(dateRange);
        }
    }

    //Класс работы с производственными месяцами
    public class Production : CurrentAccountingType
    {
        public override DateTime GetCurrentMonthBegin(DateTime date)
        {
            return date.BeginProductionMonth();
        }

        protected override Dictionary<DateTime, Tuple<DateTime, int>> _GetDatesMonths(Range<DateTime> dateRange)
        {
            return DateTimeRangeExt.GetDatesByProductionMonths(dateRange);
        }
    }

    public class DisplayVariant
    {
        public int id;
        public string name;
        public NeedDataType needDataType;
    }

    //Фабрика определяющая метод обработки данных и отображения на графике
    public class DetermineThePeriod
    {
        /// <summary>
        /// Each call returns a new handler, and an unlisted PeriodType throws ArgumentException.
        /// </summary>
        public static DividedByPeriods DeterminePeriod(PeriodType periodType)
        {
            switch (periodType)
            {
                case PeriodType.Day:
                    return new ByDay();
                case PeriodType.Week:
                    return new ByProductionWeek();
                case PeriodType.CalendarMonth:
                    return new ByCalendarMonth();
                case PeriodType.ProductionMonth:
                    return new ByProductionMonth();
                case PeriodType.Quarter:
                    return new ByQuarter();
                case PeriodType.HalfYear:
                    return new ByHalfYear();
                case PeriodType.Year:
                    return new ByYear();
                case PeriodType.Single:
                    return new BySinglePeriod();
                default:
                    throw new ArgumentException("Пришло неожиданное значение типа периода " + periodType);
            }
        }
    }

    //Класс отвечает за обработку данных на графике в зависимости от выбранной периодичности
    public abstract class DividedByPeriods
    {
        /// <summary>
        /// Returns the last day of the display period that begins on date. ByPeriods truncates it
        /// to midnight and starts the next period the day after.
        /// </summary>
        protected abstract DateTime GetEndPeriod(DateTime date);

        //Метод "подгоняет" данные из таблицы под нужные интервалы для корректного отображения
        private IEnumerable<ElementaryPlan> AdaptationPeriod(IEnumerable<ElementaryPlan> listPeriod, int period)
        {
            // For periods of 1 or 7 days, cuts each segment into CountDayInThisPeriod / period
            // consecutive pieces of that length with the same daily value. Integer division drops
            // leftover days, so a 10-day segment cut by 7 gives one 7-day piece. Any other period
            // returns the input unchanged.
            switch (period)
            {
                case 1:
                case 7:
                    var createPeriods = new System.Collections.Generic.List<ElementaryPlan>();
                    foreach (var elementaryPlan in listPeriod)
                    {
                        var tempDate = elementaryPlan.Date;
                        for (var i = 0; i < elementaryPlan.CountDayInThisPeriod/period; i++)
                        {
                            createPeriods.Add(new ElementaryPlan
                            {
                                CountDayInThisPeriod = period,
                                PlanByDay = elementaryPlan.PlanByDay,
                                Date = tempDate
                            });
                            tempDate = tempDate.AddDays(period);
                        }
                    }
                    return createPeriods;
            }
            return listPeriod;
        }

        //Метод высчитывает данные за период и формирует список для отображения
        public virtual System.Collections.Generic.List<PlanFactDataInfo> ByPeriods(Range<DateTime> dateRange,
            int dataId,
            IEnumerable<ElementaryPlan> memoryPeriod)
        {
            // Accumulates PlanByDay times days into mean and emits one PlanFactDataInfo per
            // display period, dated at the period's first day and indexed "0", "1", "2" and so on.
            var currentPeriodListValue = new System.Collections.Generic.List<PlanFactDataInfo>();
            var dateIndex = 0;
            var currentStartDate = dateRange.StartValue;
            var firstPeriodDate = currentStartDate;
            decimal mean = 0;
            // Example with ByProductionWeek, a range of 1 to 14 January and one 31-day segment
            // from 1 January at 10 a day. The first pass covers 1–7 January and emits 70 at index
            // 0, the second covers 8–14 January and emits 70 at index 1, and the start then moves
            // to 15 January, which ends the loop.
            while (currentStartDate <= dateRange.EndValue)
            {
                var currentEndDate = GetEndPeriod(currentStartDate);
                currentEndDate = currentEndDate.Date;

                var nextPeriodStartDate = currentEndDate.AddDays(1);
                memoryPeriod = memoryPeriod.OrderBy(m => m.Date); //важно чтобы сохранение периодов было по упорядоченное
                // Takes the segment in force on currentStartDate, which depends on the ordering
                // above. If no segment starts on or before that date, or the date lies past that
                // segment's end, the walk stops and whatever has been accumulated is emitted after
                // the loop.
                var elementaryPlan = memoryPeriod.LastOrDefault(m => m.Date <= currentStartDate);
                if (elementaryPlan == null)
                    break;

                var startPeriod = elementaryPlan.Date;
                // endPeriod is exclusive: it is the first day after the segment.
                var endPeriod = startPeriod.AddDays(elementaryPlan.CountDayInThisPeriod);
                if (currentStartDate >= endPeriod)
                    break; //дата за концом последнего периода плана

                #region Высчитывание среднего значения

                // When the display period runs past the segment's end, only the days up to that
                // end are added. The walk resumes at the segment boundary without emitting and
                // keeps firstPeriodDate, so the next segment's days join the same point, and
                // GetEndPeriod is evaluated again from the boundary date.
                if (nextPeriodStartDate > endPeriod)
                {
                    var days = (endPeriod - currentStartDate).Days;
                    mean += elementaryPlan.PlanByDay*days;
                    currentStartDate = endPeriod;
                }
                else
                {
                    // When the rest of the period lies inside the segment, all its days are added,
                    // including any past dateRange.EndValue, and the point is emitted.
                    var days = (nextPeriodStartDate - currentStartDate).Days;
                    mean += elementaryPlan.PlanByDay*days;
                    var value = new PlanFactDataInfo
                    {
                        id = dataId,
                        date = firstPeriodDate,
                        value = mean,
                        dateIndex = dateIndex.ToString()
                    };
                    // Reset so that the next period starts its own sum.
                    mean = 0;
                    currentPeriodListValue.Add(value);

                    dateIndex++;
                    currentStartDate = nextPeriodStartDate;
                    firstPeriodDate = currentStartDate;
                }

                #endregion
            }
            //последний период уже добавлен в цикле, если диапазон кончился на его границе
            if (firstPeriodDate <= dateRange.EndValue)
                currentPeriodListValue.Add(new PlanFactDataInfo
                {
                    id = dataId,
                    date = firstPeriodDate,
                    value = mean,
                    dateIndex = dateIndex.ToString()
                });

            return currentPeriodListValue;
        }
    }

    //Класс работы с выводом по дням
    public class ByDay : DividedByPeriods
    {
        protected override DateTime GetEndPeriod(DateTime date)
        {
            // A day period ends on its own start, so each point covers exactly one day.
            return date;
        }
    }

    //Класс работы с выводом по производственной неделе
    public class ByProductionWeek : DividedByPeriods
    {
        protected override DateTime GetEndPeriod(DateTime date)
        {
            // Spans seven days counting the start day, measured from whatever date the period
            // starts on.
            return date.AddDays(6);
        }
    }

    //Класс работы с выводом по производственному месяцу
    public class ByProductionMonth : DividedByPeriods
    {
        protected override DateTime GetEndPeriod(DateTime date)
        {
            return date.EndProductionMonth();
        }
    }
}
