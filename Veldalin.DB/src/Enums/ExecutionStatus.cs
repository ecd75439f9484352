namespace Veldalin.DB.Enums
{
    /// <summary>
    /// State of an extract run, stored as an int in ExtractRequests.ExecutionStatus.
    /// </summary>
    public enum ExecutionStatus
    {
        Running = 0,
        Completed = 1,
        Failed = 2,
        Cancelled = 3
    }
}
