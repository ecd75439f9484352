/*
 * Declares a migration whose Up and Down make no schema change, and whose BuildTargetModel
 * rebuilds the full entity model as it stands once this migration is applied. Applying it only
 * records its ID in the migrations history table, while EF Core keeps the model below as this
 * step's end state. Five entity types are laid out first with their columns, keys and indexes,
 * then the foreign keys are wired in later blocks, so every entity a relationship names is already
 * declared.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using Veldalin.DB.Contexts;

namespace Veldalin.DB.Migrations
{
    /// <summary>
    /// Binds the migration to ApplicationContext so the tooling lists it among that context's
    /// migrations; the ID string in the Migration attribute sets where it falls in the ordered
    /// list.
    /// </summary>
    [DbContext(typeof(ApplicationContext))]
    [Migration("20210416142651_Alter_ToolTypeId_Column")]
    public class Alter_ToolTypeId_Column : Migration
    {
        /// <summary>
        /// Left empty, so applying it issues no DDL and the schema stays as the earlier migrations
        /// left it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <summary>
        /// Also empty, so rolling back past this migration removes only its history entry and no
        /// table changes.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

        /// <summary>
        /// In this model Templates has no TemplateName property yet; the later templateName
        /// migration adds it.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Version metadata for the model; it maps to no table or column.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Veldalin.DB.Models.AttachmentInfo", b =>
                {
                    // The database generates the key on insert, so EF Core treats a new
                    // AttachmentInfo whose Id is still 0 as having no key yet.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("CompanyId");

                    b.Property<long>("ExtractRequestId");

                    // IsRequired makes the string column non-nullable, while long and bool
                    // properties such as CompanyId and IsProcessed are non-nullable by their type
                    // alone.
                    b.Property<string>("FileName")
                        .IsRequired();

                    b.Property<bool>("IsProcessed");

                    b.Property<string>("OutputDirectory")
                        .IsRequired();

                    b.Property<long>("ProjectId");

                    b.Property<long>("ToolTypeId");

                    b.Property<string>("Url")
                        .IsRequired();

                    b.HasKey("Id");

                    b.HasIndex("ExtractRequestId");

                    // Indexes the column that the relationship blocks below use as a foreign key
                    // to ToolTypes.
                    b.HasIndex("ToolTypeId");

                    // The table name comes from ToTable, not from the entity's class name.
                    b.ToTable("Attachments");
                });

            modelBuilder.Entity("Veldalin.DB.Models.DrawingInfo", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("CompanyId");

                    b.Property<string>("DrawingRevision")
                        .IsRequired();

                    b.Property<long>("ExtractRequestId");

                    b.Property<string>("FileName")
                        .IsRequired();

                    b.Property<bool>("IsProcessed");

                    b.Property<string>("OutputDirectory")
                        .IsRequired();

                    b.Property<bool>("ProcessAttachments");

                    b.Property<long>("ProjectId");

                    b.Property<long>("ToolTypeId");

                    // This Url has no IsRequired, so Drawings.Url may hold NULL, unlike Url on
                    // Attachments and Templates.
                    b.Property<string>("Url");

                    b.HasKey("Id");

                    b.HasIndex("ExtractRequestId");

                    b.HasIndex("ToolTypeId");

                    b.ToTable("Drawings");
                });

            modelBuilder.Entity("Veldalin.DB.Models.ExtractRequest", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("CompanyId");
                    
                    // The nullable DateTimeOffset lets EndTime stay NULL, while StartTime below
                    // cannot be NULL because of its non-nullable type.
                    b.Property<DateTimeOffset?>("EndTime");

                    b.Property<int>("ExecutionStatus");

                    b.Property<string>("ExtractedTools")
                        .IsRequired();

                    b.Property<string>("OutputFolder")
                        .IsRequired();

                    b.Property<long>("ProjectId");

                    b.Property<DateTimeOffset>("StartTime");

                    // ExtractRequests has no index or foreign key of its own; it only serves as
                    // the principal side for the three info tables.
                    b.HasKey("Id");

                    b.ToTable("ExtractRequests");
                });

            modelBuilder.Entity("Veldalin.DB.Models.TemplateInfo", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("CompanyId");

                    b.Property<long>("ExtractRequestId");

                    b.Property<string>("FileName")
                        .IsRequired();

                    b.Property<bool>("IsProcessed");

                    b.Property<string>("OutputDirectory")
                        .IsRequired();

                    b.Property<long>("ProjectId");

                    // ServerId is a nullable long that no relationship below uses, so it is a
                    // plain column without a foreign key.
                    b.Property<long?>("ServerId");

                    b.Property<long>("ToolTypeId");

                    b.Property<string>("Url")
                        .IsRequired();

                    b.Property<string>("Uuid")
                        .IsRequired();

                    b.Property<string>("Xml")
                        .IsRequired();

                    b.HasKey("Id");

                    b.HasIndex("ExtractRequestId");

                    b.HasIndex("ToolTypeId");

                    b.ToTable("Templates");
                });

            // ToolType is keyed on ToolTypeId rather than Id; the info tables refer to it through
            // their own ToolTypeId columns.
            modelBuilder.Entity("Veldalin.DB.Models.ToolType", b =>
                {
                    b.Property<long>("ToolTypeId")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .IsRequired();

                    b.Property<string>("ToolEngineName")
                        .IsRequired();

                    b.HasKey("ToolTypeId");

                    b.ToTable("ToolTypes");
                });

            // Reopens AttachmentInfo only to add relationships; WithMany() with no navigation name
            // means neither ExtractRequest nor ToolType holds a collection back to its
            // attachments.
            modelBuilder.Entity("Veldalin.DB.Models.AttachmentInfo", b =>
                {
                    b.HasOne("Veldalin.DB.Models.ExtractRequest", "ExtractRequest")
                        .WithMany()
                        .HasForeignKey("ExtractRequestId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // With cascade delete, removing a ToolType row also deletes every Attachments
                    // row that points at it.
                    b.HasOne("Veldalin.DB.Models.ToolType", "ToolType")
                        .WithMany()
                        .HasForeignKey("ToolTypeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Veldalin.DB.Models.DrawingInfo", b =>
                {
                    // Drawings follows the same pattern, so deleting one ExtractRequest removes
                    // its attachments, drawings and templates together.
                    b.HasOne("Veldalin.DB.Models.ExtractRequest", "ExtractRequest")
                        .WithMany()
                        .HasForeignKey("ExtractRequestId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("Veldalin.DB.Models.ToolType", "ToolType")
                        .WithMany()
                        .HasForeignKey("ToolTypeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Veldalin.DB.Models.TemplateInfo", b =>
                {
                    b.HasOne("Veldalin.DB.Models.ExtractRequest", "ExtractRequest")
                        .WithMany()
                        .HasForeignKey("ExtractRequestId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // ToolTypeId is a non-nullable long, so every template must reference an
                    // existing ToolType, and the cascade removes the templates along with it.
                    b.HasOne("Veldalin.DB.Models.ToolType", "ToolType")
                        .WithMany()
                        .HasForeignKey("ToolTypeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }

    }
}
