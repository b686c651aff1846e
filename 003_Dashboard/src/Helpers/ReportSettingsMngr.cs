namespace Dashboard.Helpers
{
    public class ReportSettingsMngr
    {
    }

    /// <summary>
    /// Column setting for a report: the field, its caption and its grouping flags.
    /// </summary>
    public class ReportSettings
    {
        public string field { get; set; }
        public string title { get; set; }
        public bool isGroup { get; set; }
        public bool groupingField { get; set; }
    }
}
