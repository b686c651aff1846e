/*
 * Check report row: period, ChekDate, indicator name and values keyed by string.
 */
using Dashboard.DB.Models.ModelsMetaData;
using System;
using System.Collections.Generic;

namespace Dashboard.DB.Models.Reports
{
    public class TestReportView 
    {
        public DateTime Period { get; set; }
        public DateTime ChekDate { get; set; }
        public string Indicator { get; set; }
        public Dictionary<string, decimal> values { get; set; }
    }
}
