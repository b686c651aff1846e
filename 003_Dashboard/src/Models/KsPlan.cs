/*
 * A plan amount for a month, keyed by indicator, region and good, with an optional groupNMK_id.
 */
using System;

namespace Dashboard.Models
{
    public class KsPlan
    {
        public DateTime month { get; set; }
        public decimal plan { get; set; }
        public int indicator_id { get; set; }
        public int region_id { get; set; }
        public int good_id { get; set; }
        public int? groupNMK_id { get; set; }
        /// <summary>
        /// This is a public field, not a property.
        /// </summary>
        public string name;
    }
}
