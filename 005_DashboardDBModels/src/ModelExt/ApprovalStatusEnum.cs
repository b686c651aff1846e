namespace Dashboard.DB.Models.ModelExt
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches no status.
    /// </summary>
    public enum ApprovalStatusEnum
    {
        NotSent = 1,
        ForApproval = 2,
        NotApproved = 3,
        Approved = 4,
    }
}
