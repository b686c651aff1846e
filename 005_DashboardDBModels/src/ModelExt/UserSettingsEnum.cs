/*
 * Numeric codes for stored user settings: UserSettingGroup for the group a setting falls under,
 * and UserSettingsEnum for the setting itself. Groups use 0 to 9 and settings use 10 to 49, so the
 * two ranges do not overlap. Every group number, and settings 10 to 15, carry alias names that
 * compare equal to their originals.
 */
namespace Dashboard.DB.Models.ModelExt
{
    public enum UserSettingGroup
    {
        /// <summary>
        /// Being 0, DefaultGroup (alias OlapServerSettings) is also what an unset UserSettingGroup
        /// holds.
        /// </summary>
        DefaultGroup = 0,
        SalesIndicatorReport = 1,
        ReportByPeriod = 2,
        DebitoreReport = 3,
        TestDataReport = 4,
        PlanFactReport = 5,
        Section = 6,
        BubbleChart = 7,
        PlanFactKS = 8,
        AnalizeByPeriod = 9,

        // Те же группы под именами, которыми их читает веб-приложение (003)
        OlapServerSettings = DefaultGroup,
        SalesIndicatorsReport = SalesIndicatorReport, sales = SalesIndicatorReport,
        ReportByPeriods = ReportByPeriod, ReportsByPeriod = ReportByPeriod,
        Debitore = DebitoreReport, DebitoreReportFilter = DebitoreReport, Accounts_receivable = DebitoreReport,
        SRKReports = TestDataReport, Comparison = TestDataReport,
        PlanFactAnalysisOp = PlanFactReport, SectionReport = Section, slice = Section, BubbleController = BubbleChart,
        PlanFactAnalysisKs = PlanFactKS, AnalizeByPeriodsRptFilter = AnalizeByPeriod, ReportByDate = AnalizeByPeriod
    }

    public enum UserSettingsEnum
    {
        /// <summary>
        /// Settings run without gaps from 10 to 49, so the next new one takes 50; reusing a number
        /// would make it an alias of an existing setting.
        /// </summary>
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
        debitoreExpiredPeriod = 20,

        // Подписи настроек (DashboardDefaultUserSettingProvider)
        Столбцы = activeColumns, Диапазон_дат = dateRange, Дата = singleDate, Выбранный_период = selectedPeriod,
        Выбранный_индикатор = selectedIndicator, Выбранный_вариант_отображения = selectedDisplayVariant,

        // Настройки страниц веб-приложения (003): имя каждой уходит в JSON страницы
        DefaultBtnValueSection = 21, DateRange = 22, IndicatorsCheck = 23, ReportByDate = 24, reportDate = 25,
        selectedGroup = 26, selectedSubGroup = 27, selectedIndicatorsPeriod = 28, SalesIndicatorsReportSettings = 29,
        toplink = 30, FilterCheckBoxesStore = 31, DateInterval = 32, NormGridWorkOrderPeriodGrouping = 33,
        NormGridAvailabilityMinDate = 34, NormGridAvailabilityMaxDate = 35, NormGridShowOnlyAbsolutes = 36,
        ColumnStateInAbstractGrid = 37, DebitoreGridDefault = 38, DebitoreGroupersDefault = 39, DebitoreDateDefault = 40,
        AnalizeByPeriodsIndicatorDefault = 41, UrlDefault = 42, AnalizeByPeriodsPeriodTypeDefault = 43,
        AnalizeByPeriodsGroupersDefault = 44, AnalizeByPeriodsDateDefault = 45, AnalizeByPeriodsGroupSortDefault = 46,
        OlapReportParameters = 47, NewReportsPage = 48, ReportingPeriod = 49
    }
}
