/*
 * Resolve builds a new ApplicationContext on each call, so no two callers share a context
 * instance.
 */
using Veldalin.DB;
using Veldalin.DB.Contexts;

namespace Veldalin.Ditto.Data
{
    class VeldalinApplicationContextResolver : IDbContextResolver<ApplicationContext>
    {
        public ApplicationContext Resolve()
        {
            return new ApplicationContext();
        }
    }
}
