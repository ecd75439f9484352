/*
 * Exposes a readable and writable Unity container for dependency injection.
 */
using Unity;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public interface IIoCContainer
    {
        IUnityContainer Container { get; set; }
    }
}
