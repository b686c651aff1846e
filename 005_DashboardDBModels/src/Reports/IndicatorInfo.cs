/*
 * Indicator row for a report: id, category and indicator names, and values keyed by string.
 */
using System.Collections.Generic;

namespace Dashboard.DB.Models.Reports
{
    public class IndicatorInfo 
    {
        public int id { get; set; }
        public string Kategory { get; set; }
        public string Indikator { get; set; }
        public Dictionary<string, decimal> values { get; set; } 
        
    }
}
