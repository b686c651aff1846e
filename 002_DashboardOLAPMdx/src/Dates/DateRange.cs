namespace Dashboard.OLAP.Mdx.Dates
{
    #region

    using System;

    #endregion

    /// <summary>
    /// The date range.
    /// </summary>
    public class DateRange
    {
        /// <summary>
        /// Gets or sets the begin date.
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// The to range.
        /// </summary>
        public DateRange(DateTime begin, DateTime end)
        {
            // No order check is made, and both ends stay settable. The cap logic in PeriodsManager
            // shifts EndDate after construction.
            this.BeginDate = begin;
            this.EndDate = end;
        }

        /// <summary>
        /// The date range.
        /// </summary>
        public DateRange()
        {
        }
    }
}
