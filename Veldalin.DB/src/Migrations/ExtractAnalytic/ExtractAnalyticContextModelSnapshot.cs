/*
 * Holds the current model of ExtractAnalyticContext, which EF Core compares against when it
 * scaffolds the next migration. Its content matches AddExtractAnalytics' target model, with the
 * single ExtractAnalytics entity.
 */
#region

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Veldalin.DB.Contexts;
using Veldalin.DB.Models;

#endregion

namespace Veldalin.DB.Migrations.ExtractAnalytic
{
	[DbContext(typeof(ExtractAnalyticContext))]
	class ExtractAnalyticContextModelSnapshot : ModelSnapshot
	{
		protected override void BuildModel( ModelBuilder modelBuilder )
		{
#pragma warning disable 612, 618
			modelBuilder.HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

			// The entity is named by string rather than by type, so this snapshot can build its
			// model from names alone.
			modelBuilder.Entity("Veldalin.DB.Models.ExtractAnalytic", b => {
				b.Property<long>("Id")
					.ValueGeneratedOnAdd();

				b.Property<string>("AppVersion")
					.IsRequired();

				b.Property<long>("CompanyId");

				b.Property<string>("Key")
					.IsRequired();

				b.Property<string>("OSVersion")
					.IsRequired();

				b.Property<long>("ProjectId");

				b.Property<string>("Properties")
					.IsRequired();

				b.Property<DateTimeOffset>("Timestamp");

				b.HasKey("Id");

				b.ToTable("ExtractAnalytics");
			} );
#pragma warning restore 612, 618
		}
	}
}
