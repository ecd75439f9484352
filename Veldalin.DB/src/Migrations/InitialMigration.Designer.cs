using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Veldalin.DB.Contexts;

namespace Veldalin.DB.Migrations
{
    [DbContext(typeof(ApplicationContext))]
    [Migration("20181211163853_InitialMigration")]
    partial class InitialMigration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "1.1.5");

            modelBuilder.Entity("Veldalin.DB.Models.AttachmentInfo", b =>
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

                    b.Property<int>("ToolTypeId");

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

                    b.Property<int>("ToolTypeId");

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

                    b.Property<long?>("ServerId");

                    b.Property<int>("ToolTypeId");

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
                    b.Property<int>("ToolTypeId")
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
                    b.HasOne("Veldalin.DB.Models.ExtractRequest", "ExtractRequest")
                        .WithMany()
                        .HasForeignKey("ExtractRequestId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("Veldalin.DB.Models.ToolType", "ToolType")
                        .WithMany()
                        .HasForeignKey("ToolTypeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
