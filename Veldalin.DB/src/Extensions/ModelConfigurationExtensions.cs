/*
 * Holds the fluent mapping for the application context's five entities, with one ModelBuilder
 * extension per entity. Each extension returns the builder it was given, so OnModelCreating can
 * chain them. Four entities use a generated Id key. The attachment, template and drawing entities
 * each point to one extract request and one tool type.
 */
using Microsoft.EntityFrameworkCore;
using Veldalin.DB.Models;

namespace Veldalin.DB.Extensions
{
	/// <summary>
	/// Internal, so only code in this assembly can call these configuration steps.
	/// </summary>
	internal static class ModelConfigurationExtensions
	{
		internal static ModelBuilder ConfigureExtracRequest( this ModelBuilder modelBuilder )
		{
			modelBuilder.Entity<ExtractRequest>( x => {
				x.HasKey( y => y.Id );

				// ValueGeneratedOnAdd lets the database assign Id when the row is inserted, rather
				// than taking it from the caller.
				x.Property( y => y.Id )
					.ValueGeneratedOnAdd();

				x.Property( y => y.CompanyId )
					.IsRequired();

				x.Property( y => y.ProjectId )
					.IsRequired();

				// IsRequired makes the column NOT NULL, so saving an entity with a null
				// reference-type value here makes SaveChanges fail.
				x.Property( y => y.ExtractedTools )
					.IsRequired();

				x.Property( y => y.OutputFolder )
					.IsRequired();

				x.Property( y => y.StartTime )
					.IsRequired();

				x.Property( y => y.ExecutionStatus )
					.IsRequired();
			} );

			return modelBuilder;
		}


		internal static ModelBuilder ConfigureAttachmentInfo( this ModelBuilder modelBuilder )
		{
			modelBuilder.Entity<AttachmentInfo>( x => {
				x.HasKey( y => y.Id );

				x.Property( y => y.Id )
					.ValueGeneratedOnAdd();

				// WithMany() with no argument gives a one-to-many link with no collection on
				// ExtractRequest. Many attachments can share one ExtractRequestId.
				x.HasOne( y => y.ExtractRequest )
					.WithMany()
					.HasForeignKey( y => y.ExtractRequestId );

				// Links to ToolType through ToolTypeId, which is the key name that
				// ConfigureToolType declares.
				x.HasOne( y => y.ToolType )
					.WithMany()
					.HasForeignKey( y => y.ToolTypeId );

				x.Property( y => y.CompanyId )
					.IsRequired();

				x.Property( y => y.ProjectId )
					.IsRequired();

				x.Property( y => y.Url )
					.IsRequired();

				x.Property( y => y.FileName )
					.IsRequired();

				x.Property( y => y.OutputDirectory )
					.IsRequired();

				x.Property( y => y.IsProcessed )
					.IsRequired();
			} );

			return modelBuilder;
		}


		internal static ModelBuilder ConfigureTemplateInfo( this ModelBuilder modelBuilder )
		{
			modelBuilder.Entity<TemplateInfo>( x => {
				x.HasKey( y => y.Id );

				x.Property( y => y.Id )
					.ValueGeneratedOnAdd();

				// Same relationship shape as attachments: many templates per extract request and
				// per tool type, with no navigation back.
				x.HasOne( y => y.ExtractRequest )
					.WithMany()
					.HasForeignKey( y => y.ExtractRequestId );

				x.HasOne( y => y.ToolType )
					.WithMany()
					.HasForeignKey( y => y.ToolTypeId );

				x.Property( y => y.CompanyId )
					.IsRequired();

				x.Property( y => y.ProjectId )
					.IsRequired();

				x.Property( y => y.Url )
					.IsRequired();

				x.Property( y => y.FileName )
					.IsRequired();

				x.Property( y => y.OutputDirectory )
					.IsRequired();

				x.Property( y => y.Xml )
					.IsRequired();

				x.Property( y => y.Uuid )
					.IsRequired();

				x.Property( y => y.IsProcessed )
					.IsRequired();
			} );

			return modelBuilder;
		}


		internal static ModelBuilder ConfigureDrawingInfo( this ModelBuilder modelBuilder )
		{
			modelBuilder.Entity<DrawingInfo>( x => {
				x.HasKey( y => y.Id );

				x.Property( y => y.Id )
					.ValueGeneratedOnAdd();

				// Drawings follow the same two-link pattern. Url is not mapped here, unlike the
				// other two info entities.
				x.HasOne( y => y.ExtractRequest )
					.WithMany()
					.HasForeignKey( y => y.ExtractRequestId );

				x.HasOne( y => y.ToolType )
					.WithMany()
					.HasForeignKey( y => y.ToolTypeId );

				x.Property( y => y.CompanyId )
					.IsRequired();

				x.Property( y => y.ProjectId )
					.IsRequired();

				x.Property( y => y.FileName )
					.IsRequired();

				x.Property( y => y.OutputDirectory )
					.IsRequired();

				x.Property( y => y.DrawingRevision )
					.IsRequired();

				x.Property( y => y.ProcessAttachments )
					.IsRequired();

				x.Property( y => y.IsProcessed )
					.IsRequired();
			} );

			return modelBuilder;
		}


		internal static ModelBuilder ConfigureToolType( this ModelBuilder modelBuilder )
		{
			modelBuilder.Entity<ToolType>( x => {
				// ToolTypeId is the key itself, which is why the info entities' foreign keys share
				// that name.
				x.HasKey( y => y.ToolTypeId );
				x.Property( y => y.Name )
					.IsRequired();

				x.Property( y => y.ToolEngineName )
					.IsRequired();
			} );

			return modelBuilder;
		}
	}
}
