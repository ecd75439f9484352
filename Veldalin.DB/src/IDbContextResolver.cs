using Microsoft.EntityFrameworkCore;

namespace Veldalin.DB
{
    /// <summary>
    /// Hands out a new <typeparamref name="TDbContext" /> for each operation; the caller disposes it.
    /// </summary>
    public interface IDbContextResolver<TDbContext> where TDbContext : DbContext
    {
        TDbContext Resolve();
    }
}
