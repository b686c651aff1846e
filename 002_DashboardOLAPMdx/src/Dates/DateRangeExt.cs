namespace Dashboard.OLAP.Mdx.Dates
{
    #region

    using System;

    using SystemExt;

    #endregion

    /// <summary>
    /// Методы расширения для DateRange
    /// </summary>
    public static class DateRangeExt
    {
        /// <summary>
        /// The to range.
        /// </summary>
        /// <param name="dateRange">
        /// The date range.
        /// </param>
        /// <returns>
        /// The <see cref="Range{T}"/>.
        /// </returns>
        public static Range<DateTime> ToRange(this DateRange dateRange)
        {
            // Both ends are DateTime values copied into the Range, so later edits to the DateRange
            // do not change it.
            return new Range<DateTime>(dateRange.BeginDate, dateRange.EndDate);
        }
    }
}
