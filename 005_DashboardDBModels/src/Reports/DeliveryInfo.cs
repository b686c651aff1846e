/*
 * Delivery totals for one group date: id, weight and sum.
 */
using Dashboard.DB.Models;
using System;

namespace Dashboard.DB.Models.Reports
{
    public class DeliveryInfo
    {
        public int id { get; set; }
        public DateTime groupDate {get; set;}

        public decimal weight { get; set; }

        public decimal Sum { get; set; }
    }
}
