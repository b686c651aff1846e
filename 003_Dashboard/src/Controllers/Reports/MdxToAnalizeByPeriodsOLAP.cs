/*
 * Builds an MDX query on the "Dashboard" cube that shows one measure for four periods: the chosen
 * period, the period before it, the same period a year back and the period before that one. It
 * also adds a 30-day forecast and two percentage changes. The constructor works out the four dates
 * from the period type and turns each into MDX keys once. GetBuilder reuses those keys to define
 * calculated members, lists them as columns, can add group rows, and applies grid values as a
 * WHERE slice and other filters last. DateNameByPeriod gives the captions, and each caption is
 * also the calculated member's name that later expressions refer to.
 */
namespace Dashboard.Controllers.Reports
{
    using Dashboard.Models.Kendo;
    using global::OLAP.Mdx;
    using global::OLAP.Mdx.Common;
    using global::OLAP.Mdx.MdxElements;
    using WebGrease.Css.Extensions;

    using System;
    using Dashboard.DB.Models;
    using Dashboard.OLAP.DAL;
    using Dashboard.OLAP.Mdx;
    using ServicesExt;
    using SystemExt;

    using System.Collections.Generic;
    using MdxHierarchy = global::OLAP.Mdx.MdxElements.MdxHierarchy;

    // ReSharper disable once InconsistentNaming
    internal class MdxToAnalizeByPeriodsOLAP
    {
        /// <summary>
        /// Returns the selected group field only when it equals fieldId; any other value, null
        /// included, throws.
        /// </summary>
        public string FieldId
        {
            get
            {
                if (SelectGroup == fieldId) { return SelectGroup; }

                throw new Exception("Не предусмотренный элементарная группа " + SelectGroup);
            }
        }

        public const string fieldId = "Delivery_name";

        public string SelectGroup
        {
            get
            {
                // A missing selectGroup gives null, and GetBuilder then asks for an empty row set.
                if (_parameters.selectGroup == null) { return null; }

                return _parameters.selectGroup.field;
            }
        }

        public bool IsSelectElementaryGroup
        {
            get
            {
                if (string.IsNullOrEmpty(SelectGroup)) { return false; }

                return SelectGroup == fieldId;
            }
        }

        private PeriodType _periodType;
        private AnalizeGroupParameter _parameters;
        private IndicatorsByPeriodRpt _measure;
        private DateTime _dateValue;
        /// <summary>
        /// Comparison dates, set only in the constructor; a period type with no case there leaves
        /// them at default(DateTime).
        /// </summary>
        private DateTime _prevPeriodDate;
        private DateTime _prevPeriodYearDate;
        private DateTime _prevYearDate;
        /// <summary>
        /// MDX keys for each date, built with the chosen period type; the "Month" in these names
        /// covers the previous period of whatever type is chosen.
        /// </summary>
        private string[] _prevMonthDateMdx;
        private string[] _prevYearDateMdx;
        private string[] _prevMonthYearDateMdx;
        private string[] _dateValueMdx;

        public MdxToAnalizeByPeriodsOLAP(AnalizeGroupParameter data, IndicatorsByPeriodRpt measure)
        {
            _parameters = data;
            _measure = measure;
            _periodType = data.Period;

            // For a Month value in March, the previous period is February, the previous year is
            // March a year back, and the previous period of that year is February a year back.
            switch (data.Period)
            {
                case PeriodType.Day:
                    _dateValue = _parameters.DateValue;
                    _prevPeriodDate = _parameters.DateValue.AddDays(-1);
                    _prevYearDate = _parameters.DateValue.AddYears(-1);
                    _prevPeriodYearDate = _prevYearDate.AddDays(-1);
                    break;
                case PeriodType.Month:
                    _dateValue = _parameters.DateValue;
                    _prevPeriodDate = _parameters.DateValue.AddMonths(-1);
                    _prevYearDate = _parameters.DateValue.AddYears(-1);
                    _prevPeriodYearDate = _prevYearDate.AddMonths(-1);
                    break;
                case PeriodType.ProductionMonth:
                    _dateValue = _parameters.DateValue;
                    _prevPeriodDate = _parameters.DateValue.PrevProductionMonth();
                    // The production month's year-back date is moved six days forward, and its
                    // previous period is taken from that moved date.
                    _prevYearDate = _parameters.DateValue.AddYears(-1).AddDays(6);
                    _prevPeriodYearDate = _prevYearDate.PrevProductionMonth();
                    break;
                case PeriodType.Week:
                    _dateValue = _parameters.DateValue;
                    _prevPeriodDate = _parameters.DateValue.AddDays(-1 * 7);
                    // Week: the year-back date is moved four days forward, and each previous
                    // period is seven days earlier.
                    _prevYearDate = _parameters.DateValue.AddYears(-1).AddDays(1*4);
                    _prevPeriodYearDate = _prevYearDate.AddDays(-1*7);
                    break;
            }

            // Every key uses the selected period type, so all four columns name members at the
            // same level.
            _dateValueMdx = DateMdxHelper.GetMdxDateValue[_periodType](_dateValue);
            _prevMonthDateMdx = DateMdxHelper.GetMdxDateValue[_periodType](_prevPeriodDate);
            _prevYearDateMdx = DateMdxHelper.GetMdxDateValue[_periodType](_prevYearDate);
            _prevMonthYearDateMdx = DateMdxHelper.GetMdxDateValue[_periodType](_prevPeriodYearDate);
        }

        /// <summary>
        /// Получить названия даты
        /// </summary>
        public static string DateNameByPeriod(DateTime date, PeriodType periodType)
        {
            // A period type that no case handles leaves the caption null.
            string dateName = null;
            switch (periodType)
            {
                case PeriodType.Day:
                    dateName = date.ToShortDateString();
                    break;
                case PeriodType.Month:
                    // Uses the current culture, e.g. a full month name followed by the four-digit
                    // year.
                    dateName = date.ToString("MMMM yyyy");
                    break;
                case PeriodType.ProductionMonth:
                    // Gives "production month number - production year", e.g. "3 - Y" for month 3
                    // of production year Y.
                    dateName = string.Format("{0} - {1}", date.ProductionMonthNumber(), date.ProductionYear());
                    break;
                case PeriodType.Week:
                    dateName = string.Format("{0} - {1}", date.ProductionWeekNumber(), date.ProductionYear());
                    break;
            }
            return dateName;
        }

        /// <summary>
        /// Запрос названий столбцов
        /// </summary>
        /// <param name="whithRows">Строки</param>
        public string BuildQuery(bool whithRows)
        {
            // With whithRows false the query has only columns, with no row axis, so it returns
            // just the header members and totals.
            return GetBuilder(whithRows).Build();
        }

        /// <summary>
        /// Получить мдх билдер
        /// </summary>
        private IMdxBuilder GetBuilder(bool whithRows)
        {
            // Gets a new builder on every call, so separate queries never share builder state.
            var builder = InjectionHelper.Resolve<IMdxBuilderFactory>().Create();

            // The comparison members use the hierarchy of the chosen period; the forecast window
            // always uses the day hierarchy.
            var meansureName = RallerioMeasures.PeriodTypeMesuareName(_parameters.Period);
            var meansureNameDay = RallerioMeasures.PeriodTypeMesuareName(PeriodType.Day);

            // The name of the calculated member that holds the report measure; every other member
            // points to it, so the measure is picked in one place.
            var fieldName = "field";                    
            // заголовки полей
            var nameTmPrevYear = DateNameByPeriod(_prevPeriodYearDate, _parameters.Period);
            var nameLmPrevYear = DateNameByPeriod(_prevYearDate, _parameters.Period);
            var nameLm = DateNameByPeriod(_prevPeriodDate, _parameters.Period);
            var nameFct = DateNameByPeriod(_dateValue, _parameters.Period);
            var nameForecast = "Прогноз";
            // nameDynamic compares the forecast with the same period a year earlier; nameScale
            // compares it with the previous period.
            var nameDynamic = "Динамика к " + nameLmPrevYear + " проценты";
            var nameScale = "Динамика к " + nameLm + " проценты";

            DateTime timeEndLastMonth;

            // timeEndLastMonth is the last day before the current period: the last day of the
            // previous calendar month for Month (and any other type), the day before the week
            // starts for Week, and the day before for Day.
            if (_parameters.Period == PeriodType.Month)
            {
                var dt = _parameters.DateValue;
                timeEndLastMonth = new DateTime(dt.Year, dt.Month, 1).AddDays(-1);
            }
            else if (_parameters.Period == PeriodType.ProductionMonth)
            {
                timeEndLastMonth = _parameters.DateValue.PrevProductionMonth();
            }
            else if (_parameters.Period == PeriodType.Week)
            {
                timeEndLastMonth = _parameters.DateValue.BeginWeek().AddDays(-1);
            }
            else if (_parameters.Period == PeriodType.Day)
            {
                timeEndLastMonth = _parameters.DateValue.AddDays(-1);
            }
            else
            {
                var dt = _parameters.DateValue;
                timeEndLastMonth = new DateTime(dt.Year, dt.Month, 1).AddDays(-1);
            }
            // The window covers 30 days, end included: the end day and the 29 days before it.
            var timeStartLastMonth = timeEndLastMonth.AddDays(-29);
            var endLastMonth = DateMdxHelper.GetMdxDateValue[PeriodType.Day](timeEndLastMonth);
            var startLastMonth = DateMdxHelper.GetMdxDateValue[PeriodType.Day](timeStartLastMonth);

            // For a "simple" aggregate (any case) the daily average is multiplied by the period's
            // day count; otherwise the multiplier is 1 and the forecast stays a daily average.
            // Example: 600 over 30 days gives 20 a day, and a day count of 31 gives 620.
            var daysCount = _measure.aggregateType.ToLower() == "simple" ? _parameters.Period.DaysCount() : 1;

            // Each period member pairs its date member with "field". The forecast sums the day
            // range, divides by 30 and multiplies by daysCount. Each dynamic is null when the
            // forecast is empty; otherwise it is (forecast / base − 1) × 100, so 110 against 100
            // gives 10. The seven columns keep the order of the captions.
            builder
                .Cube("Dashboard")
                .With(
                    new MdxMember(fieldName, (MdxMeasureElement)_measure.measureName),
                    new MdxMember(nameTmPrevYear, new UnionMdxElement( new MdxHierarchy(meansureName).Value(_prevMonthYearDateMdx), new MdxMeasureElement(fieldName))),
                    new MdxMember(nameLmPrevYear, new UnionMdxElement( new MdxHierarchy(meansureName).Value(_prevYearDateMdx), new MdxMeasureElement(fieldName))),
                    new MdxMember(nameLm, new UnionMdxElement( new MdxHierarchy(meansureName).Value(_prevMonthDateMdx), new MdxMeasureElement(fieldName))),
                    new MdxMember(nameFct, new UnionMdxElement( new MdxHierarchy(meansureName).Value(_dateValueMdx), new MdxMeasureElement(fieldName))),
                    new MdxMember(nameForecast,
                        new MdxMultiply(
                            new MdxDivideNumber(
                                   new MdxSum(
                                       new MdxRangeElement(
                                           new MdxHierarchy(meansureNameDay).Value(startLastMonth), 
                                           new MdxHierarchy(meansureNameDay).Value(endLastMonth)
                                       ), 
                                       new MdxMeasureElement(fieldName)
                                    ), 
                                    30
                            ), 
                            new MdxNumber(daysCount)
                        )
                    ),
                    new MdxMember(nameDynamic, 
                        new MdxIif(new MdxIsEmpty(new MdxMeasureElement(nameForecast)), new MdxNull(), new MdxMultiplyNumber(new MdxSubtraction
                            (
                                new MdxDivide(new MdxMeasureElement(nameForecast), new MdxMeasureElement(nameLmPrevYear), 2),
                                new MdxNumber(1)
                            ), 100)
                        )
                    ),
                    new MdxMember(nameScale, 
                            new MdxIif(new MdxIsEmpty(new MdxMeasureElement(nameForecast)), new MdxNull(), new MdxMultiplyNumber(new MdxSubtraction
                            (
                                    new MdxDivide(new MdxMeasureElement(nameForecast), new MdxMeasureElement(nameLm), 2),
                                    new MdxNumber(1)
                            ), 100)
                        )
                    )
                )
                .Columns(
                    new TypedMdxElement(
                        (MdxMeasureElement)nameTmPrevYear,
                        (MdxMeasureElement)nameLmPrevYear,
                        (MdxMeasureElement)nameLm,
                        (MdxMeasureElement)nameFct,
                        (MdxMeasureElement)nameForecast,
                        (MdxMeasureElement)nameDynamic,
                        (MdxMeasureElement)nameScale
                    )
                );

            // Maps grid field names to cube hierarchies for both the row axis and the WHERE slice.
            IHierarchiesMap hierarhyMap = InjectionHelper.Resolve<IHierarchiesMap>();
            
            //Добавление строк
            if (whithRows && SelectGroup == null)
            {
                // Without a group the rows are an empty set: the answer is the totals row alone.
                builder.Rows(new TypedMdxElement(new IMdxElement[0]));
            }
            else if (whithRows)
            {
                // A field with no hierarchy throws an error that names the key.
                var groupField = _parameters.selectGroup.field;
                var hierarhy = hierarhyMap.Map(groupField);
                if (hierarhy == null) { throw new Exception("В hierarhyMap не найден ключ " + groupField); }

                // Takes the child members of the group hierarchy, and NonEmpty drops those that
                // have no data in any column.
                IMdxElement filterElement = new TypedMdxElement(new MdxHierarchy(hierarhy).Children());

                builder.Rows(
                    new MdxNonEmpty(
                        filterElement
                   )
                );
            }

            //Метод добавления фильтров из Grid.  
            var whereArray = new List<MdxValueElement>();
            // Each groupIds entry adds the member for its value to the slice; null or empty
            // groupIds adds no WHERE clause.
            if (_parameters.groupIds != null && _parameters.groupIds.Length > 0)
            {
                _parameters.groupIds.ForEach(el =>
                {
                    whereArray.Add(new MdxHierarchy(hierarhyMap.Map(el.field)).Value(el.value));
                });
                builder.Where(whereArray);
            
            }
            
            //После Grid применятся к срезам, чтобы не цеплять текущий срез с фильтром столбца Gridа.
            builder.AddFilters(_parameters.GetFilters());

            // Returned before it is built, so BuildQuery can call Build on it.
            return builder;
        }

    }
}
