namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// Marker for everything PubSub can deliver to; the message interfaces in messages.cs derive from it.
    /// </summary>
    public interface ISubscriber
    {
    }
}
