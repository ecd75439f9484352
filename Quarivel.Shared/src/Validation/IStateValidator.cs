namespace Quarivel.Shared.Validation
{
    /// <summary>
    /// Checked by the operator before an operation consumes the state; a failure stops the run.
    /// </summary>
    public interface IStateValidator<TState>
    {
        bool IsValid(TState state);

        string GetFailureMessage(TState state);
    }
}
