namespace Dashboard.DB.Models.ModelExt
{
    /// <summary>
    /// Explicit values are likely persisted; keep existing numbers when adding states.
    /// </summary>
    public enum TaskStates
    {
        Open = 1,
        Delay = 2,
        Closed = 3,
        Cansel = 4,
        OnClosing = 5,
        OnRemoval = 6,
        // Имена, под которыми те же статусы читают задачи и уведомления
        Template = Open,
        New = Open,
        Active = Delay,
        InWork = Delay,
        NotReady = Cansel,
        Closing = OnClosing,
        ReadyToClose = OnRemoval
    }
}
