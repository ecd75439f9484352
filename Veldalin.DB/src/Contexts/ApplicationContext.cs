/*
 * Sets up an Entity Framework Core context stored in a SQLite file under the user's local
 * application data folder. It exposes five entity sets and builds their mapping by chaining
 * extension methods in OnModelCreating.
 */
using System;
using System.IO;
using Microsoft.EntityFrameworkCore;
using Veldalin.DB.Extensions;
using Veldalin.DB.Models;

namespace Veldalin.DB.Contexts
{
	/// <inheritdoc />
	/// <summary>
	///     Context for reading and writing to the database.
	/// </summary>
	public class ApplicationContext : DbContext
	{
		/// <summary>
		/// Runs for every new context. CreateDirectory does nothing when the folder already exists,
		/// so building many contexts does not fail.
		/// </summary>
		public ApplicationContext()
		{
			// Create the database directory if it doesn't already exist.
			Directory.CreateDirectory( new FileInfo( DbFilePath ).Directory.FullName );
		}

		/// <summary>
		/// DbFilePath is a static readonly field, so it is set before any instance exists, even
		/// though it is declared lower in the class.
		/// </summary>
		private static string ConnectionString => $"Data Source={DbFilePath}";
		public DbSet<ExtractRequest> ExtractRequests { get; set; }
		public DbSet<TemplateInfo> Templates { get; set; }
		public DbSet<AttachmentInfo> Attachments { get; set; }
		public DbSet<DrawingInfo> Drawings { get; set; }
		public DbSet<ToolType> ToolTypes { get; set; }

		protected override void OnConfiguring( DbContextOptionsBuilder optionsBuilder )
		{
			optionsBuilder.UseSqlite( ConnectionString );
		}

		protected override void OnModelCreating( ModelBuilder modelBuilder )
		{
			base.OnModelCreating( modelBuilder );

			// Each Configure call returns the same builder, which is what lets the five entity
			// setups chain.
			modelBuilder.ConfigureExtracRequest()
				.ConfigureAttachmentInfo()
				.ConfigureTemplateInfo()
				.ConfigureDrawingInfo()
				.ConfigureToolType();
		}

		// Initialize class-level statics.
		private static readonly string DbFilePath = Path.Combine(
			Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ),
			"Veldalin Technologies", "Veldalin Extracts",
			@"Extracts.db" );
	}
}
