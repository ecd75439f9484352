/*
 * Adds an optional TemplateName text column to the Templates table and drops it again on rollback.
 * Up and Down name the same table and column, so applying and then reverting brings the schema
 * back to its earlier shape, though any names stored in between are lost. BuildTargetModel records
 * the full model after the change, and it matches the model snapshot property for property.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using Veldalin.DB.Contexts;

namespace Veldalin.DB.Migrations
{
    /// <summary>
    /// This ID string sorts after Alter_ToolTypeId_Column's, so EF Core applies this migration
    /// later and treats it as the newest one.
    /// </summary>
    [DbContext(typeof(ApplicationContext))]
    [Migration("20220919212251_templateName")]
    public class templateName : Migration
    {
        /// <summary>
        /// Runs on database update and changes only Templates; every other table keeps its shape.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is nullable it can be added to a table that already has rows:
            // each existing template gets NULL and needs no default value.
            migrationBuilder.AddColumn<string>(
                name: "TemplateName",
                table: "Templates",
                nullable: true);
        }

        /// <summary>
        /// Undoes Up, and every TemplateName value stored since then is discarded with the column.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The table and column names must match those in Up exactly, or the drop targets a
            // column that does not exist and the rollback fails.
            migrationBuilder.DropColumn(
                name: "TemplateName",
                table: "Templates");
        }

        /// <summary>
        /// End state of the model after Up runs; it differs from Alter_ToolTypeId_Column's target
        /// model only by the TemplateName property on TemplateInfo.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Veldalin.DB.Models.AttachmentInfo", b =>
                {
                    // The key is generated by the database, as it is for all five entities in this
                    // model.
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

                    b.Property<string>("Url")
                        .IsRequired();

                    b.HasKey("Id");

                    b.HasIndex("ExtractRequestId");

                    b.HasIndex("ToolTypeId");

                    b.ToTable("Attachments");
                });

            modelBuilder.Entity("Veldalin.DB.Models.DrawingInfo", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("CompanyId");

                    // A drawing row cannot be saved without a DrawingRevision value.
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

                    // Left optional, whereas Attachments and Templates both mark their Url as
                    // required.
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

                    // Nullable, so an unfinished request can be stored without an end time.
                    b.Property<DateTimeOffset?>("EndTime");

                    b.Property<int>("ExecutionStatus");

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

                    // Nullable, and no relationship in this model points it at another entity.
                    b.Property<long?>("ServerId");

                    // The property Up adds; it has no IsRequired, so it matches the nullable
                    // column created there.
                    b.Property<string>("TemplateName");

                    b.Property<long>("ToolTypeId");

                    b.Property<string>("Url")
                        .IsRequired();

                    // Uuid and Xml are both required, and the model sets no length limit on
                    // either, so the provider's default string column type applies.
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
                    // The ToolTypes key; the three info tables' ToolTypeId columns point at it.
                    b.Property<long>("ToolTypeId")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name")
                        .IsRequired();

                    b.Property<string>("ToolEngineName")
                        .IsRequired();

                    b.HasKey("ToolTypeId");

                    b.ToTable("ToolTypes");
                });

            modelBuilder.Entity("Veldalin.DB.Models.AttachmentInfo", b =>
                {
                    // Attachments depend on their ExtractRequest, and deleting the request deletes
                    // them too.
                    b.HasOne("Veldalin.DB.Models.ExtractRequest", "ExtractRequest")
                        .WithMany()
                        .HasForeignKey("ExtractRequestId")
                        .OnDelete(DeleteBehavior.Cascade);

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
                    // Templates are tied to their ExtractRequest in the same way, so rows in all
                    // three info tables disappear with the request they belong to.
                    b.HasOne("Veldalin.DB.Models.ExtractRequest", "ExtractRequest")
                        .WithMany()
                        .HasForeignKey("ExtractRequestId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Final relationship: a ToolType's templates are deleted along with it, the
                    // same as its attachments and drawings above.
                    b.HasOne("Veldalin.DB.Models.ToolType", "ToolType")
                        .WithMany()
                        .HasForeignKey("ToolTypeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }

    }
}
