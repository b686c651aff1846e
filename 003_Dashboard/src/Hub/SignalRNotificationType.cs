namespace Dashboard.Hub
{
    /// <summary>
    /// Типы цветов всплывающих окошек в хабе
    /// </summary>
    public enum SignalRNotificationType
    {
        /// <summary>
        /// The member names are lowercase, so their text can be used as-is on the client.
        /// </summary>
        error,
        info,
        notice
    }
}
