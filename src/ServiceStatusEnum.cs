namespace TeltaTia
{
    /// <summary>
    /// State of a data-collection service as the check timer sees it.
    /// </summary>
    public enum ServiceStatusEnum
    {
        UnknownState,
        Working,
        NoConnection
    }
}
