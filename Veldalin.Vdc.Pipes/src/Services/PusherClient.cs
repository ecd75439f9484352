namespace Veldalin.Vdc.Pipes.Services
{
    /// <summary>
    /// The two real-time notification clients that EventsService keeps. Declared in this namespace
    /// so the name wins over the PusherClient package namespace there.
    /// </summary>
    public enum PusherClient
    {
        Bim,
        CoordinationIssue
    }
}
