/*
 * Sales summary row per contact: ContactName, Employe and Supervizer names, and total weight and
 * sum.
 */
using Dashboard.DB.Models.EntityMetaData;
using System;

namespace Dashboard.DB.Models.Reports
{
    public class SalesRow 
    {
        public int id { get; set; }
        public string ContactName { get; set; }
        public string Employe { get; set; }
        public string Supervizer { get; set; }
        public Decimal Weight { get; set; }
        public Decimal Sum { get; set; }
      
    }
}
