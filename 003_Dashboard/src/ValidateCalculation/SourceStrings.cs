namespace Dashboard.ValidateCalculation
{
    /// <summary>
    ///Бизнес объекты которые испоьзуются как источники данных
    /// </summary>
    public class SourceStrings
    {
        /// <summary>
        ///Бизнес объекты которые испоьзуются как источники данных. Отчет 1с
        /// </summary>
        public const string Report1C = "Отчет 1С";

        /// <summary>
        ///Бизнес объекты которые испоьзуются как источники данных. OLAP.
        /// </summary>
        public const string OLAP = "OLAP";

        /// <summary>
        ///Бизнес объекты которые испоьзуются как источники данных. Срез
        /// </summary>
        public const string Srez = "Срез";

        /// <summary>
        ///Бизнес объекты которые испоьзуются как источники данных. Отчет по ДЗ
        /// </summary>
        public const string ReportDebitore = "Отчет по ДЗ";

        /// <summary>
        ///Бизнес объекты которые испоьзуются как источники данных. Отчет по периодам
        /// </summary>
        public const string ReportSalesByPeriods = "Отчет по периодам";

        /// <summary>
        ///Бизнес объекты которые испоьзуются как источники данных. Показатели продаж
        /// </summary>
        public const string ReportSalesIndicators = "Отчет показатели продаж";
    }
}
