/*
 * Debtor row for a delivery report; name, debtDays, dayLimit and LimitSum are public fields, not
 * properties, so reflection that reads only properties skips them.
 */
namespace Dashboard.DB.Models.Reports
{
    public class DeliveryRow 
    {
        public int id { get; set; }

        public DelayCategory delayCategory { get; set; }
        public string name;
        public int ? debtDays;
        public int dayLimit;
        public decimal LimitSum;
    }
}
