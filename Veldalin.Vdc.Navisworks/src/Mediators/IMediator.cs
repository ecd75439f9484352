namespace Veldalin.Vdc.Navisworks.Mediators
{
    /// <summary>
    /// Marker of the mediator contracts that the container hands out.
    /// </summary>
    public interface IMediator
    {
    }
}
