/*
 * Per-contact delivery row: key, name, date, day limit, debt days, optional limit sum,
 * realDebtDays and a DelayCategory.
 */
using Dashboard.DB.Models.EntityMetaData;
using System;

namespace Dashboard.DB.Models.Reports
{
    public class DeliveryWithContact 
    {
        public string key { get; set; }
        public string name { get; set; }
        public DateTime date { get; set; }
        public int dayLimit { get; set; }
        public int debtDays { get; set; }
        public int contact_id { get; set; }
        public decimal ? LimitSum { get; set; }
        public int realDebtDays { get; set; }
        
        public DelayCategory category { get; set; }
    }
}
