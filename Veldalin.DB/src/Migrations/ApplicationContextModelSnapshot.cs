/*
 * Holds EF Core's record of the current ApplicationContext model, which the migrations tooling
 * compares with the live model to produce the next migration's operations. BuildModel sets out the
 * same five entity types and relationship blocks as templateName's target model, including
 * TemplateName on Templates. The tooling rewrites this class whenever a migration is added or
 * removed, so it stays equal to the newest migration's target model.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using Veldalin.DB.Models;
using Veldalin.DB.Contexts;

namespace Veldalin.DB.Migrations
{
    /// <summary>
    /// Carries no Migration attribute because it is never applied; it is only the baseline for the
    /// next comparison.
    /// </summary>
    [DbContext(typeof(ApplicationContext))]
    internal class ApplicationContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// After each key, properties are listed in alphabetical order, so their order has no
        /// effect on the column layout a migration produces.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            // Metadata only; it creates no table or column.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Veldalin.DB.Models.AttachmentInfo", b =>
                {
                    // Attachments rows get their Id from the database on insert.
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

                    b.Property<long>("ToolTypeId");

                    // Required here, so Url maps to a non-nullable column in Attachments.
                    b.Property<string>("Url")
                        .IsRequired();

                    b.HasKey("Id");

                    b.HasIndex("ExtractRequestId");

                    // Each info table indexes both of its foreign key columns, ExtractRequestId
                    // and ToolTypeId, to match the relationships configured at the end.
                    b.HasIndex("ToolTypeId");

                    b.ToTable("Attachments");
                });

            modelBuilder.Entity("Veldalin.DB.Models.DrawingInfo", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("CompanyId");

                    // DrawingRevision is required; ProcessAttachments below is a plain bool flag
                    // with no relationship attached.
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

                    // Of the three info tables, only Drawings has a nullable Url.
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

                    // A request with no end time recorded keeps NULL in EndTime.
                    b.Property<DateTimeOffset?>("EndTime");

                    // Stored as a plain int column, and the model configures no conversion for it.
                    b.Property<int>("ExecutionStatus");

                    // A required string with no further structure in the model.
                    b.Property<string>("ExtractedTools")
                        .IsRequired();

                    b.Property<string>("OutputFolder")
                        .IsRequired();

                    b.Property<long>("ProjectId");

                    b.Property<DateTimeOffset>("StartTime");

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

                    b.Property<long?>("ServerId");

                    // Has no IsRequired, so it is nullable, the same shape the templateName
                    // migration adds with nullable: true.
                    b.Property<string>("TemplateName");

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

            modelBuilder.Entity("Veldalin.DB.Models.ToolType", b =>
                {
                    // The column name ToolTypeId is used both as the key here and as the foreign
                    // key name in each info table.
                    b.Property<long>("ToolTypeId")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .IsRequired();

                    b.Property<string>("ToolEngineName")
                        .IsRequired();

                    b.HasKey("ToolTypeId");

                    b.ToTable("ToolTypes");
                });

            // The relationship blocks come after all entity definitions, so both ends of each
            // relationship are already declared.
            modelBuilder.Entity("Veldalin.DB.Models.AttachmentInfo", b =>
                {
                    b.HasOne("Veldalin.DB.Models.ExtractRequest", "ExtractRequest")
                        .WithMany()
                        .HasForeignKey("ExtractRequestId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a ToolType cascades to Attachments, and the two blocks below do the
                    // same for Drawings and Templates.
                    b.HasOne("Veldalin.DB.Models.ToolType", "ToolType")
                        .WithMany()
                        .HasForeignKey("ToolTypeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Veldalin.DB.Models.DrawingInfo", b =>
                {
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
                    // Deleting an ExtractRequest removes its Templates rows, as the blocks above
                    // do for Attachments and Drawings.
                    b.HasOne("Veldalin.DB.Models.ExtractRequest", "ExtractRequest")
                        .WithMany()
                        .HasForeignKey("ExtractRequestId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Last relationship in the snapshot: a template's ToolTypeId must match an
                    // existing ToolTypes key, and the template is deleted along with that
                    // ToolType.
                    b.HasOne("Veldalin.DB.Models.ToolType", "ToolType")
                        .WithMany()
                        .HasForeignKey("ToolTypeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
