using System;
using Microsoft.EntityFrameworkCore;

namespace Veldalin.DB.Extensions
{
	/// <summary>
	///     Provides methods to perform read and write operations on the database, in a way that guarantees
	///     that the <see cref="DbContext" /> is disposed of after operations are complete.
	/// </summary>
	public static class DbContextResolverExtensions
	{
		/// <summary>
		///     Do a write operation and save the changes to the database. This guarantees proper <see cref="DbContext" /> disposal
		///     by encapsulating the operation scope.
		/// </summary>
		/// <param name="dbContextResolver">
		///     The <see cref="IDbContextResolver{TDbContext}" /> used to access the database by
		///     resolving <see cref="DbContext" /> instances.
		/// </param>
		/// <param name="action">The write operation to be performed.</param>
		/// <typeparam name="TDbContext">The type of the <see cref="DbContext" />.</typeparam>
		public static void DoAndSave<TDbContext>( this IDbContextResolver<TDbContext> dbContextResolver,
			Action<TDbContext> action )
			where TDbContext : DbContext
		{
			// Each call gets its own context and disposes it, so entities from one call are no
			// longer tracked in the next.
			using ( var dbContext = dbContextResolver.Resolve() )
			{
				// If the action throws, SaveChanges is skipped and nothing it staged reaches the
				// database.
				action( dbContext );
				// One SaveChanges for the whole action, so all of its changes are written in a
				// single save.
				dbContext.SaveChanges();
			}
		}

		/// <summary>
		///     Do a write operation and save the changes to the database, returning the result of the operation. This guarantees
		///     proper <see cref="DbContext" /> disposal by encapsulating the operation scope.
		/// </summary>
		/// <param name="dbContextResolver">
		///     The <see cref="IDbContextResolver{TDbContext}" /> used to access the database by
		///     resolving <see cref="DbContext" /> instances.
		/// </param>
		/// <param name="doAndReturn">The write operation to be performed.</param>
		/// <typeparam name="TDbContext">The type of the <see cref="DbContext" />.</typeparam>
		/// <typeparam name="TObject">The type to be returned by the operation.</typeparam>
		/// <returns>An object of the specified type as a result of the write operation.</returns>
		public static TObject DoAndSave<TDbContext, TObject>( this IDbContextResolver<TDbContext> dbContextResolver,
			Func<TDbContext, TObject> doAndReturn )
			where TDbContext : DbContext
		{
			// Unlike the void overload, the result is computed before saving, so
			// database-generated keys are only filled in on returned entities after SaveChanges.
			using ( var dbContext = dbContextResolver.Resolve() )
			{
				var result = doAndReturn( dbContext );
				dbContext.SaveChanges();

				return result;
			}
		}

		/// <summary>
		///     Do a read operation which does not track data in the database, and returns the result. This guarantees proper
		///     <see cref="DbContext" /> disposal by encapsulating the operation scope.
		/// </summary>
		/// <returns>An object of the specified type as a result of the read operation.</returns>
		/// <param name="dbContextResolver">
		///     The <see cref="IDbContextResolver{TDbContext}" /> used to access the database by
		///     resolving <see cref="DbContext" /> instances.
		/// </param>
		/// <param name="read">The read operation to be performed.</param>
		/// <typeparam name="TDbContext">The type of <see cref="DbContext" />.</typeparam>
		/// <typeparam name="TReturnType">The type to be returned by the operation.</typeparam>
		public static TReturnType Read<TReturnType, TDbContext>( this IDbContextResolver<TDbContext> dbContextResolver,
			Func<TDbContext, TReturnType> read )
			where TDbContext : DbContext
		{
			using ( var dbContext = dbContextResolver.Resolve() )
			{
				// Reads are not tracked, so entities returned here must be attached to another
				// context before their changes can be saved.
				dbContext.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;

				// The context is disposed on return, so a deferred query or lazy collection that
				// is returned fails when it is enumerated later.
				return read( dbContext );
			}
		}
	}
}
