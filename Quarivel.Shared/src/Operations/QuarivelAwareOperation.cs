namespace Quarivel.Shared.Operations
{
    /// <summary>
    /// Tells the Quarivel aware executables of the latest app directory what just happened (the verb).
    /// </summary>
    public abstract class QuarivelAwareOperation<TState> : Operation<TState>
    {
        public abstract string GetVerb();

        public override string GetMessage(TState state) => $"Alerting Quarivel aware executables with the verb: {GetVerb()}";
    }
}
