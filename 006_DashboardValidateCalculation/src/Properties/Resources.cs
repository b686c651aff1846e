namespace Dashboard.ValidateCalculation.Properties
{
    /// <summary>
    /// Тексты SQL для записи результатов проверки (tst_CalculateData, tst_CalculateDataByContacts).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Удаление рассчитанных данных за дату: @period.
        /// </summary>
        internal const string DeleteCalculateDataByDate =
            "DELETE FROM [dbo].[tst_CalculateData] WHERE [period] = @period";

        /// <summary>
        /// Вставка рассчитанного значения: @checkDate, @period, @source_id, @value, @indicator_id, @difference.
        /// </summary>
        internal const string InsertCalculateData =
            "INSERT INTO [dbo].[tst_CalculateData] ([checkDate], [period], [source_id], [value], [indicator_id], [difference]) " +
            "VALUES (@checkDate, @period, @source_id, @value, @indicator_id, @difference)";

        /// <summary>
        /// Удаление рассчитанных данных по контрагентам за дату: @period.
        /// </summary>
        internal const string DeleteCalculateDataByContactsByDate =
            "DELETE FROM [dbo].[tst_CalculateDataByContacts] WHERE [period] = @period";

        /// <summary>
        /// Вставка значения по контрагенту: @checkDate, @period, @contact_id, @source_id, @value, @indicator_id.
        /// </summary>
        internal const string InsertCalculateDataByContacts =
            "INSERT INTO [dbo].[tst_CalculateDataByContacts] ([checkDate], [period], [contact_id], [source_id], [value], [indicator_id]) " +
            "VALUES (@checkDate, @period, @contact_id, @source_id, @value, @indicator_id)";
    }
}
