namespace Dashboard.OLAP.Mdx
{
    #region

    using System;

    using global::OLAP.Mdx.Common;
    using global::OLAP.Mdx.MdxElements;

    #endregion

    /// <summary>
    /// Класс, предназначенный для работы с измерениями Дата
    /// </summary>
    public class RallerioMdxHelper
    {
        /// <summary>
        /// Base method to return [Date].[Day]-column by dates
        /// с помощью этого метода получаются названия иерархии дат в зависимости от типа выбранного периода
        /// </summary>
        /// <param name="BeginDate">
        /// The begin date.
        /// </param>
        /// <param name="EndDate">
        /// The end date.
        /// </param>
        /// <param name="periodType">
        /// The period Type.
        /// </param>
        /// <returns>
        /// The <see cref="MdxRangeElement"/>.
        /// </returns>
        public static MdxRangeElement GetMdxDateRange(DateTime BeginDate, DateTime EndDate, PeriodType periodType)
        {
            // No alignment or cap is applied here, so callers pass dates already on period
            // boundaries. A period type missing from GetMdxDateValue throws.
            var fromDateValue = DateMdxHelper.GetMdxDateValue[periodType].Invoke(BeginDate);
            var toDateValue = DateMdxHelper.GetMdxDateValue[periodType].Invoke(EndDate);
            // The hierarchy comes from the period type, unlike MdxDateRange, where the caller
            // supplies it.
            var hierarchyName = RallerioMeasures.PeriodTypeMesuareName(periodType);
            var toValue = new MdxHierarchy(hierarchyName).Value(toDateValue);
            return new MdxRangeElement(new MdxHierarchy(hierarchyName).Value(fromDateValue), toValue);
        }


        /// <summary>
        /// The mdx date range.
        /// </summary>
        /// <param name="periodTypeMesuareName">
        /// The period type mesuare name.
        /// </param>
        /// <param name="beginDate">
        /// The begin date.
        /// </param>
        /// <param name="endDate">
        /// The end date.
        /// </param>
        /// <param name="periodType">
        /// The period type.
        /// </param>
        /// <returns>
        /// The <see cref="MdxRangeElement"/>.
        /// </returns>
        public static MdxRangeElement MdxDateRange(
            string periodTypeMesuareName,
            DateTime beginDate,
            DateTime endDate,
            PeriodType periodType)
        {
            // The range is aligned and capped before conversion, so both ends fall on members of
            // the period's level and the column count stays within ColumnCountLimit.
            var dateRange = PeriodsManager.InitDateRangeByPeriod(periodType, beginDate, endDate);
            var firstDate = dateRange.BeginDate;
            var lastDate = dateRange.EndDate;
            var fromDateValue = DateMdxHelper.GetMdxDateValue[periodType].Invoke(firstDate);
            var toDateValue = DateMdxHelper.GetMdxDateValue[periodType].Invoke(lastDate);
            // The hierarchy name is taken from the caller as given and is not checked against the
            // period type.
            var firstValue = new MdxHierarchy(periodTypeMesuareName).Value(fromDateValue);
            var lastValue = new MdxHierarchy(periodTypeMesuareName).Value(toDateValue);
            return new MdxRangeElement(firstValue, lastValue);
        }
    }
}
