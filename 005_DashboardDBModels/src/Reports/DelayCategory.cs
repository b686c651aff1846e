namespace Dashboard.DB.Models.Reports
{
    /// <summary>
    /// InTime is 1; a default of 0 means no category has been assigned.
    /// </summary>
    public enum DelayCategory
    {
        InTime = 1,
        Less7Days = 2,
        for8to14Days = 3,
        for15to21Days = 4,
        for22to28Days = 5,
        More29Days = 6,

        // Те же категории под именами, которыми их читает отчет по ДЗ (003, SqlQueryMngr)
        Debitore0Days = InTime, Debitore7Days = Less7Days, Debitore14Days = for8to14Days,
        Debitore21Days = for15to21Days, Debitore28Days = for22to28Days, DebitoreMoreThen28Days = More29Days
    }
}
