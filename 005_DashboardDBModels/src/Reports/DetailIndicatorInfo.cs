/*
 * Per-contact detail row whose values map string keys to decimal amounts.
 */
using System.Collections.Generic;

namespace Dashboard.DB.Models.Reports
{
    public class DetailIndicatorInfo 
    {
        public string contact { get; set; }
        
        public Dictionary<string, decimal> values { get; set; }

    }
}
