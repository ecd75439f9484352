namespace Veldalin.Ditto.ViewModels
{
    /// <summary>
    /// State of the extract shown by the progress view.
    /// </summary>
    public enum ProcessingStatus
    {
        Running,
        PausingForQuota,
        Success,
        Failure,
        Canceled
    }
}
