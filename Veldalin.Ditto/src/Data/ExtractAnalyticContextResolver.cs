/*
 * Resolve builds a new ExtractAnalyticContext on each call, so no two callers share a context
 * instance.
 */
using Veldalin.DB;
using Veldalin.DB.Contexts;

namespace Veldalin.Ditto.Data
{
    class ExtractAnalyticContextResolver : IDbContextResolver<ExtractAnalyticContext>
    {
        public ExtractAnalyticContext Resolve()
        {
            return new ExtractAnalyticContext();
        }
    }
}
