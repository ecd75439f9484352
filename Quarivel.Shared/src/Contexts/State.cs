namespace Quarivel.Shared.Contexts
{
    /// <summary>
    /// Base of every state that an operator hands from one operation to the next.
    /// </summary>
    public abstract class State
    {
    }
}
