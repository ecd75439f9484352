namespace Veldalin.Ditto.Mvvm
{
    /// <summary>
    /// A view model that may refuse to be closed, e.g. while an extract runs.
    /// </summary>
    public interface IRequestCancellation
    {
        bool CanCancel();
    }
}
