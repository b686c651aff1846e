namespace Dashboard.DB.Models.ModelExt
{
    /// <summary>
    /// DefaultGroup is 0, so an unset field falls into it.
    /// </summary>
    public enum UserSettingGroup
    {
        DefaultGroup = 0,
        SalesIndicatorReport = 1,
        ReportByPeriod = 2,
        DebitoreReport = 3,
        TestDataReport = 4,
        PlanFactReport = 5,
        Section = 6,
        BubbleChart = 7,
        PlanFactKS = 8,
        AnalizeByPeriod = 9
    }

    /// <summary>
    /// Values start at 10, so they never collide with UserSettingGroup values 0 to 9.
    /// </summary>
    public enum UserSettingsEnum
    {
        activeColumns = 10,
        dateRange = 11,
        singleDate = 12,
        selectedPeriod = 13,
        selectedIndicator = 14,
        selectedDisplayVariant = 15,
        byPeriods = 16,
        selectedFilters = 17,
        openHierarchy = 18,
        selectedPeriodValue = 19,
        debitoreExpiredPeriod = 20
    }
}
