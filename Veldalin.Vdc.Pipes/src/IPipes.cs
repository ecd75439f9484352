namespace Veldalin.Vdc.Pipes
{
    /// <summary>
    /// A set of service hosts that the VDC service opens on start and closes on stop.
    /// </summary>
    public interface IPipes
    {
        void Start();

        void Stop();
    }
}
