/*
 * An Entity Framework Core migration for the analytics context. It creates the ExtractAnalytics
 * table with an autoincrement key, drops the table when rolled back, and records the model the
 * table was built from.
 */
#region

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Veldalin.DB.Contexts;
using Veldalin.DB.Models;

#endregion

namespace Veldalin.DB.Migrations.ExtractAnalytic
{
	/// <summary>
	/// Binds this migration to ExtractAnalyticContext, so it runs only with that context's
	/// migrations. The Migration id sets its place in that sequence.
	/// </summary>
	[DbContext(typeof(ExtractAnalyticContext))]
	[Migration("20190717214425_AddExtractAnalytics")]
	public class AddExtractAnalytics : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// Every column is non-nullable. Only Id gets the SQLite autoincrement annotation, so
			// inserts leave it to the database.
			migrationBuilder.CreateTable(
				"ExtractAnalytics",
				( table ) => new {
					Id = table.Column<long>(nullable: false)
						.Annotation("Sqlite:Autoincrement", true),
					AppVersion = table.Column<string>(nullable: false),
					CompanyId = table.Column<long>(nullable: false),
					Key = table.Column<string>(nullable: false),
					OSVersion = table.Column<string>(nullable: false),
					ProjectId = table.Column<long>(nullable: false),
					Properties = table.Column<string>(nullable: false),
					Timestamp = table.Column<DateTimeOffset>(nullable: false)
				},
				constraints: table => { table.PrimaryKey("PK_ExtractAnalytics", x => x.Id); });
		}

		/// <summary>
		/// Rolling back drops the whole table, so every analytics row is lost.
		/// </summary>
		protected override void Down( MigrationBuilder migrationBuilder ) { migrationBuilder.DropTable("ExtractAnalytics"); }

		/// <summary>
		/// Describes the model as it stands after Up. It must match the snapshot so later
		/// migrations compute their changes correctly.
		/// </summary>
		protected override void BuildTargetModel( ModelBuilder modelBuilder )
		{
			modelBuilder.HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

			modelBuilder.Entity("Veldalin.DB.Models.ExtractAnalytic", b => {
				b.Property<long>("Id")
					.ValueGeneratedOnAdd();

				b.Property<string>("AppVersion")
					.IsRequired();

				// Not marked IsRequired because a long can never be null. Only the string
				// properties need it.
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
		}
	}
}
