/*
 * Builds the first database schema for SQLite with Entity Framework Core migrations: a table of
 * extract requests, a lookup table of tool types, and three item tables (attachments, drawings,
 * templates) that each point at both of them. Up creates the two principal tables first, then the
 * dependent tables with their foreign keys, then one index per foreign key column. Down undoes
 * this in reverse, dropping dependent tables before the tables they reference.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Veldalin.DB.Migrations
{
    public partial class InitialMigration : Migration
    {
        /// <summary>
        /// The order of steps matters: a foreign key can only name a table that already exists, so
        /// ExtractRequests and ToolTypes are created before Attachments, Drawings and Templates,
        /// and the indexes come last because they need their tables.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Sqlite:Autoincrement annotation makes SQLite assign Id on insert. EndTime is the
            // only nullable column here, while StartTime is required, so a row can exist before
            // its end time is known.
            migrationBuilder.CreateTable(
                name: "ExtractRequests",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CompanyId = table.Column<long>(nullable: false),
                    EndTime = table.Column<DateTimeOffset>(nullable: true),
                    ExecutionStatus = table.Column<int>(nullable: false),
                    ExtractedTools = table.Column<string>(nullable: false),
                    OutputFolder = table.Column<string>(nullable: false),
                    ProjectId = table.Column<long>(nullable: false),
                    StartTime = table.Column<DateTimeOffset>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExtractRequests", x => x.Id);
                });

            // The key of this table is the int column ToolTypeId, not Id. Every dependent
            // ToolTypeId column is declared int to match it.
            migrationBuilder.CreateTable(
                name: "ToolTypes",
                columns: table => new
                {
                    ToolTypeId = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(nullable: false),
                    ToolEngineName = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ToolTypes", x => x.ToolTypeId);
                });

            // Both ExtractRequestId and ToolTypeId are non-nullable, so every attachment row must
            // reference an existing request and an existing tool type.
            migrationBuilder.CreateTable(
                name: "Attachments",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CompanyId = table.Column<long>(nullable: false),
                    ExtractRequestId = table.Column<long>(nullable: false),
                    FileName = table.Column<string>(nullable: false),
                    IsProcessed = table.Column<bool>(nullable: false),
                    OutputDirectory = table.Column<string>(nullable: false),
                    ProjectId = table.Column<long>(nullable: false),
                    ToolTypeId = table.Column<int>(nullable: false),
                    Url = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Attachments", x => x.Id);
                    // With Cascade, deleting an ExtractRequests row also deletes every attachment
                    // row whose ExtractRequestId holds that request's Id.
                    table.ForeignKey(
                        name: "FK_Attachments_ExtractRequests_ExtractRequestId",
                        column: x => x.ExtractRequestId,
                        principalTable: "ExtractRequests",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This is also Cascade, so deleting one tool type removes every attachment
                    // that uses it. The same rule is set on Drawings and Templates, so a single
                    // delete in ToolTypes can clear rows from three tables.
                    table.ForeignKey(
                        name: "FK_Attachments_ToolTypes_ToolTypeId",
                        column: x => x.ToolTypeId,
                        principalTable: "ToolTypes",
                        principalColumn: "ToolTypeId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Unlike the other two item tables, Drawings allows a null Url. It also adds
            // DrawingRevision, which is required, and a ProcessAttachments flag.
            migrationBuilder.CreateTable(
                name: "Drawings",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CompanyId = table.Column<long>(nullable: false),
                    DrawingRevision = table.Column<string>(nullable: false),
                    ExtractRequestId = table.Column<long>(nullable: false),
                    FileName = table.Column<string>(nullable: false),
                    IsProcessed = table.Column<bool>(nullable: false),
                    OutputDirectory = table.Column<string>(nullable: false),
                    ProcessAttachments = table.Column<bool>(nullable: false),
                    ProjectId = table.Column<long>(nullable: false),
                    ToolTypeId = table.Column<int>(nullable: false),
                    Url = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Drawings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Drawings_ExtractRequests_ExtractRequestId",
                        column: x => x.ExtractRequestId,
                        principalTable: "ExtractRequests",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Drawings_ToolTypes_ToolTypeId",
                        column: x => x.ToolTypeId,
                        principalTable: "ToolTypes",
                        principalColumn: "ToolTypeId",
                        onDelete: ReferentialAction.Cascade);
                });

            // In Templates, ServerId is the only nullable column. Uuid and Xml are required
            // strings on top of the columns the item tables share.
            migrationBuilder.CreateTable(
                name: "Templates",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CompanyId = table.Column<long>(nullable: false),
                    ExtractRequestId = table.Column<long>(nullable: false),
                    FileName = table.Column<string>(nullable: false),
                    IsProcessed = table.Column<bool>(nullable: false),
                    OutputDirectory = table.Column<string>(nullable: false),
                    ProjectId = table.Column<long>(nullable: false),
                    ServerId = table.Column<long>(nullable: true),
                    ToolTypeId = table.Column<int>(nullable: false),
                    Url = table.Column<string>(nullable: false),
                    Uuid = table.Column<string>(nullable: false),
                    Xml = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Templates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Templates_ExtractRequests_ExtractRequestId",
                        column: x => x.ExtractRequestId,
                        principalTable: "ExtractRequests",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Templates_ToolTypes_ToolTypeId",
                        column: x => x.ToolTypeId,
                        principalTable: "ToolTypes",
                        principalColumn: "ToolTypeId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Six indexes follow, two per dependent table: one on ExtractRequestId and one on
            // ToolTypeId. They speed lookups of items by request or by tool type, and they speed
            // the cascading deletes that search these columns.
            migrationBuilder.CreateIndex(
                name: "IX_Attachments_ExtractRequestId",
                table: "Attachments",
                column: "ExtractRequestId");

            migrationBuilder.CreateIndex(
                name: "IX_Attachments_ToolTypeId",
                table: "Attachments",
                column: "ToolTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_Drawings_ExtractRequestId",
                table: "Drawings",
                column: "ExtractRequestId");

            migrationBuilder.CreateIndex(
                name: "IX_Drawings_ToolTypeId",
                table: "Drawings",
                column: "ToolTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_Templates_ExtractRequestId",
                table: "Templates",
                column: "ExtractRequestId");

            migrationBuilder.CreateIndex(
                name: "IX_Templates_ToolTypeId",
                table: "Templates",
                column: "ToolTypeId");
        }

        /// <summary>
        /// Dependent tables are dropped first. If ExtractRequests or ToolTypes went first, rows in
        /// the other tables would still be left pointing at a dropped table.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Attachments");

            migrationBuilder.DropTable(
                name: "Drawings");

            migrationBuilder.DropTable(
                name: "Templates");

            // The two principal tables go last, once no remaining table has a foreign key to them.
            // Their order relative to each other does not matter, since neither references the
            // other.
            migrationBuilder.DropTable(
                name: "ExtractRequests");

            migrationBuilder.DropTable(
                name: "ToolTypes");
        }
    }
}
