/*
 * Holds the source names that SourceFabric.GetSourceProvider matches in its switch; each value is
 * the exact key that selects one provider.
 */
namespace Dashboard.ValidateCalculation
{
    public class SourceStrings
    {
        public const string Report1C = "Отчет 1С";

        public const string OLAP = "OLAP";

        public const string Srez = "Срез";

        public const string ReportDebitore = "Отчет по ДЗ";

        public const string ReportSalesByPeriods = "Отчет по периодам";

        public const string ReportSalesIndicators = "Отчет показатели продаж";
    }
}
