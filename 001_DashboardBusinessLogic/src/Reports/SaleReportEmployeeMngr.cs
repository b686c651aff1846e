/*
 * Reuses all SaleReportMngr logic for employees by overriding only the two stored procedure texts.
 * The placeholders must keep the names the base methods bind: @beginDate, @endDate and @period.
 */
namespace Dashboard.BusinessLogic.Reports
{
    using Dashboard.DB;
    public class SaleReportEmployeeMngr: SaleReportMngr
    {
        public SaleReportEmployeeMngr(DashboardDB dc)
            : base(dc)
        {
        }

        protected override string GetEntityStoredProcedure
        {
            get { return "CALL dsh_ReportEmployesByPeriods(@beginDate, @endDate)"; }
        }
        protected override string SaleInfoStoredProcedure
        {
            get { return "CALL dsh_ReportSaleEmployesByPeriods(@beginDate, @endDate, @period)"; }
        }
    }
}
