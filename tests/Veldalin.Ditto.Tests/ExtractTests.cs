/*
 * Runs the Ditto extract pipeline against FakePlatform, an in-process fake of the platform's REST
 * API. Each test checks what lands on disk, what is logged and the extract request's final status.
 * Serve registers one small project for six tools, and tests then override routes so downloads
 * fail, pages come back empty or cancellation happens. TestHost runs the extract. StatusOf reads
 * the saved status back from the database, and Files lists output paths relative to the project
 * folder in ordinal order so lists compare exactly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veldalin.DB.Contexts;
using Veldalin.DB.Enums;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ViewModels;
using Xunit;

namespace Veldalin.Ditto.Tests
{
    public class ExtractTests
    {
        /// <summary>
        /// Every project-scoped route in these tests belongs to project 42.
        /// </summary>
        private const string Projects = "/rest/v1.0/projects/42";

        /// <summary>Platform content for the RFI, drawing, document, photo, specification and form tools.</summary>
        private static void Serve(FakePlatform p, string renderedPdf = "/files/rendered.pdf")
        {
            // Routes are keyed by method and path; download URLs are absolute on the fake server,
            // so the pipeline fetches files from it.
            var u = p.Url;
            // Two RFIs whose names differ only by a trailing space; the expected output puts them
            // in "RFI 1" and "RFI 1_(1)", so they are treated as the same name and the second gets
            // a suffix.
            p.Json("GET " + Projects + "/extracts/rfis", new
            {
                XmlExtracts = new[]
                {
                    new { Id = 1, Name = "RFI 1", Xml = $"<Rfi><Attachments><Attachment><Name>spec.pdf</Name><Url>{u}/files/spec.pdf</Url></Attachment></Attachments></Rfi>" },
                    new { Id = 2, Name = "RFI 1 ", Xml = "<Rfi/>" }
                },
                PdfTemplate = new { Url = u + "/templates/rfi", Uuid = "u-1", Name = "RFI" }
            }, total: 2);
            // The render endpoint succeeds only when the form body names template u-1, and it
            // answers with the rendered file's URL; renderedPdf lets a test point that URL at a
            // missing file.
            p.On("POST /pdf/create", (r, body) => (body.Contains("pdf_template_uuid=u-1") ? 200 : 400, u + renderedPdf, null));
            p.Json("GET " + Projects + "/drawing_areas", new[] { new { Id = 1, Name = "Area", DrawingSets = new object[0] } });
            // One drawing in discipline Arch, number A1, title Plan, revision 2, which is expected
            // as Drawings/Arch/A1_Plan_Rev.2.pdf.
            p.Json("GET " + Projects + "/drawing_areas/1/drawings", new[] { new { Id = 11, Number = "A1", Title = "Plan", RevisionNumber = "2", DrawingSet = new { Id = 1 }, DrawingDiscipline = new { Name = "Arch" } } }, total: 1);
            p.Json("GET " + Projects + "/drawings/11/markup_layers", new[] { new { Id = 5, IsPublic = true } });
            // The page-download job is reported as complete, together with its file URL.
            p.Json("POST " + Projects + "/drawings/11/pdf_download_pages", new { Id = 9, Status = "complete", Url = u + "/files/drawing.pdf" });
            // The sketch's display name becomes a suffix on the drawing's name:
            // A1_Plan_Rev.2_Sketch1.png.
            p.Json("GET " + Projects + "/drawings/11/sketches", new { Sketches = new[] { new { Attachment = new { Url = u + "/files/sketch.png", Filename = "s.png" }, MarkupAttachmentDisplayName = "Sketch1" } } });
            // Every document file is named a.txt, though each comes from its own URL, to force
            // name clashes.
            object File(string name) => new { FileVersions = new[] { new { ProstoreFile = new { Url = $"{u}/files/{name}", Filename = "a.txt" } } } };
            // The root holds two a.txt files and a Sub folder holding a third. The expected output
            // is Documents/a.txt, Documents/a_1.txt and Documents/Sub/a.txt, with a rename csv
            // recording the clash.
            p.Json("GET " + Projects + "/folders", new { Id = 1, Name = "root", HasChildren = true, Folders = new[] { new { Id = 2, ParentId = 1, Name = "Sub" } }, Files = new[] { File("a1.txt"), File("a2.txt") } });
            p.Json("GET " + Projects + "/folders/2", new { Id = 2, ParentId = 1, Name = "Sub", HasChildren = false, Files = new[] { File("a1.txt") } });
            // The album "Site " with a trailing space gives the folder Photos/Site, and photos are
            // saved as id_name, here 31_p.jpg.
            p.Json("GET " + Projects + "/albums", new[] { new { Id = 3, Name = "Site " } });
            p.Json("GET " + Projects + "/albums/3/photos", new[] { new { Id = 31, Name = "p.jpg", FullUrl = u + "/files/p.jpg" } }, total: 1);
            // Division 01 "General" and section "Summary" at revision 0 give
            // Specifications/01-General/Summary/Summary_Rev_0.pdf.
            p.Json("GET " + Projects + "/specification_divisions", new[] { new { Id = 4, Number = "01", Description = "General" } });
            p.Json("GET " + Projects + "/specification_section_revisions", new[] { new { Description = "Summary", Revision = "0", Url = u + "/files/spec.pdf" } }, total: 1);
            // Forms are grouped by template name: Forms/Safety/Form A.pdf.
            p.Json("GET " + Projects + "/forms", new[] { new { Id = 1, Name = "Form A", TemplateName = "Safety", Attachment = new { Filename = "f.pdf", Url = u + "/files/f.pdf" } } }, total: 1);
            // Analytics posts are answered with an empty object; the cancel test reads their
            // bodies.
            p.Json("POST /rest/v1.0/analytics", new { });
            p.Json("POST /rest/v1.0/analytics/bulk", new { });
            // Each file's body is "content of" followed by its name, so a test can tell which URL
            // a saved file came from.
            foreach (var name in new[] { "rendered.pdf", "spec.pdf", "drawing.pdf", "sketch.png", "a1.txt", "a2.txt", "p.jpg", "f.pdf" })
                p.File("/files/" + name, "content of " + name);
        }

        /// <summary>
        /// A new ApplicationContext reads the request whose output folder matches the
        /// coordinator's, so the status checked is the one saved to the database.
        /// </summary>
        private static ExecutionStatus StatusOf(ExtractsCoordinator coordinator)
        {
            using (var context = new ApplicationContext())
                return context.ExtractRequests.Single(r => r.OutputFolder == coordinator.ProjectOutputDirectory).ExecutionStatus;
        }

        /// <summary>
        /// Cuts the folder prefix and its separator, and turns backslashes into slashes, so the
        /// expected lists hold on any OS.
        /// </summary>
        private static string[] Files(string dir) => Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
            .Select(f => f.Substring(dir.Length + 1).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray();

        [Fact]
        public async Task Extract_SeveralTools_WritesEveryFileAndTheRenameCsv_AndCompletes()
        {
            using (var platform = new FakePlatform())
            {
                Serve(platform);
                var logger = new TestErrorLogger();
                var container = TestHost.PipelineContainer(platform, logger);
                var output = TestHost.NewDir("out");

                // All six tools in one run, which exercises both name-clash handling and the
                // rename csvs.
                var coordinator = await TestHost.RunExtractAsync(container, output, typeof(RfisVm), typeof(DrawingsVm),
                    typeof(DocumentsVm), typeof(PhotosVm), typeof(SpecificationsVm), typeof(FormsVm));

                Assert.Empty(logger.ErrorLog);
                Assert.Equal(ExecutionStatus.Completed, StatusOf(coordinator));
                Assert.Equal(ProcessingStatus.Success, container.GetInstance<ProgressVm>().ProcessingStatus);
                // Two rename csvs are expected, one at the project root and one inside Documents.
                Assert.Equal(new[]
                {
                    "Documents/Sub/a.txt", "Documents/a.txt", "Documents/a_1.txt",
                    "Drawings/Arch/A1_Plan_Rev.2.pdf", "Drawings/Arch/A1_Plan_Rev.2_Sketch1.png",
                    "File Rename Information.csv", "Documents/File Rename Information.csv",
                    "Forms/Safety/Form A.pdf", "Photos/Site/31_p.jpg",
                    "RFIs/RFI 1/RFI 1.pdf", "RFIs/RFI 1/spec.pdf", "RFIs/RFI 1_(1)/RFI 1.pdf",
                    "Specifications/01-General/Summary/Summary_Rev_0.pdf"
                }.OrderBy(f => f, StringComparer.Ordinal), Files(coordinator.ProjectOutputDirectory));
                // The body shows the drawing came from the page-download URL.
                Assert.Equal("content of drawing.pdf", File.ReadAllText(Path.Combine(coordinator.ProjectOutputDirectory, "Drawings", "Arch", "A1_Plan_Rev.2.pdf")));
                // The root csv records the renamed file as Documents\a_1.txt, with a backslash
                // whatever the OS.
                Assert.Contains("Documents\\a_1.txt", File.ReadAllText(Path.Combine(coordinator.ProjectOutputDirectory, "File Rename Information.csv")));
                // The project folder is expected under the chosen output folder, with a name
                // beginning "P-1 - Tower".
                Assert.StartsWith(Path.Combine(output, "P-1 - Tower"), coordinator.ProjectOutputDirectory);
            }
        }

        [Fact]
        public async Task Extract_RenderedPdfMissing_IsLoggedAfterFourPasses_AndEndsFailed()
        {
            using (var platform = new FakePlatform())
            {
                // Each rendered RFI PDF now points at a file the fake server doesn't have, so
                // every render download gets a 404.
                Serve(platform, renderedPdf: "/files/missing.pdf");
                var logger = new TestErrorLogger();
                var container = TestHost.PipelineContainer(platform, logger);

                var coordinator = await TestHost.RunExtractAsync(container, TestHost.NewDir("out"), typeof(RfisVm));

                // Losing the rendered documents fails the whole extract, unlike a lost attachment.
                Assert.Equal(ExecutionStatus.Failed, StatusOf(coordinator));
                Assert.Equal(ProcessingStatus.Failure, container.GetInstance<ProgressVm>().ProcessingStatus);
                // Two templates, each tried in the first pass and the three retry passes.
                Assert.Equal(8, platform.Requests.Count(r => r == "GET /files/missing.pdf"));
                // Each of the two RFIs logs its failure once after all passes, not once per
                // attempt.
                Assert.Equal(2, logger.ErrorLog.Count(e => e.ErrorMessage.StartsWith("An error occurred while downloading the processed template RFI 1")));
                // Only RFI 1's attachment is written; neither rendered PDF exists.
                Assert.Equal(new[] { "RFIs/RFI 1/spec.pdf" }, Files(coordinator.ProjectOutputDirectory).Where(f => !f.EndsWith(".csv")));
            }
        }

        [Fact]
        public async Task Extract_AttachmentGone_IsLoggedOnceWithoutRetry()
        {
            using (var platform = new FakePlatform())
            {
                Serve(platform);
                // The RFI attachment now answers 404; unlike a rendered template, it is requested
                // only once.
                platform.On("GET /files/spec.pdf", (r, b) => (404, "", null));
                var logger = new TestErrorLogger();
                var container = TestHost.PipelineContainer(platform, logger);

                var coordinator = await TestHost.RunExtractAsync(container, TestHost.NewDir("out"), typeof(RfisVm));

                Assert.Equal(1, platform.Requests.Count(r => r == "GET /files/spec.pdf"));
                // One error tagged with the RFIs tool, yet the run completes: a missing attachment
                // doesn't fail the extract.
                Assert.Equal("RFIs", Assert.Single(logger.ErrorLog).ToolName);
                Assert.Equal(ExecutionStatus.Completed, StatusOf(coordinator));
            }
        }

        [Fact]
        public async Task Extract_EmptyPagesAndOneFailingAlbum_TheRestIsExtracted_AndCompletes()
        {
            using (var platform = new FakePlatform())
            {
                Serve(platform);
                // An RFI list with null extracts and a forms body of null, both with Total 0, must
                // count as empty pages, not errors.
                platform.On("GET " + Projects + "/extracts/rfis", (r, b) => (200, "{\"xml_extracts\":null}", new { Total = 0 }));
                platform.On("GET " + Projects + "/forms", (r, b) => (200, "null", new { Total = 0 }));
                // Album 3's photo list now fails while album 4 still works, so one Photos error is
                // logged and the rest is extracted.
                platform.Json("GET " + Projects + "/albums", new[] { new { Id = 3, Name = "Site " }, new { Id = 4, Name = "Yard" } });
                platform.On("GET " + Projects + "/albums/3/photos", (r, b) => (404, "", null));
                platform.Json("GET " + Projects + "/albums/4/photos", new[] { new { Id = 41, Name = "q.jpg", FullUrl = platform.Url + "/files/p.jpg" } }, total: 1);
                var logger = new TestErrorLogger();
                var container = TestHost.PipelineContainer(platform, logger);

                var coordinator = await TestHost.RunExtractAsync(container, TestHost.NewDir("out"), typeof(RfisVm), typeof(FormsVm), typeof(PhotosVm));

                Assert.Equal("Photos", Assert.Single(logger.ErrorLog).ToolName);
                // Only the Yard photo is written, saved as 41_q.jpg although it downloads p.jpg.
                Assert.Equal(new[] { "Photos/Yard/41_q.jpg" }, Files(coordinator.ProjectOutputDirectory).Where(f => !f.EndsWith(".csv")));
                Assert.Equal(ExecutionStatus.Completed, StatusOf(coordinator));
            }
        }

        [Fact]
        public async Task Extract_CancelledWhileListing_EndsCancelled()
        {
            using (var platform = new FakePlatform())
            {
                Serve(platform);
                var page = platform.Url;
                // The RFI list handler cancels globally while it answers, so cancellation lands
                // after listing and before any download or render.
                platform.On("GET " + Projects + "/extracts/rfis", (r, b) =>
                {
                    GlobalCancellation.Cancel();
                    return (200, "{\"xml_extracts\":[{\"id\":1,\"name\":\"RFI 1\",\"xml\":\"<Rfi/>\"}],\"pdf_template\":{\"url\":\"" + page + "\",\"uuid\":\"u\"}}", new { Total = 1 });
                });
                var container = TestHost.PipelineContainer(platform, new TestErrorLogger());

                var coordinator = await TestHost.RunExtractAsync(container, TestHost.NewDir("out"), typeof(RfisVm), typeof(FormsVm));

                Assert.Equal(ExecutionStatus.Cancelled, StatusOf(coordinator));
                Assert.Equal(ProcessingStatus.Canceled, container.GetInstance<ProgressVm>().ProcessingStatus);
                // No file download or PDF render may follow the cancellation.
                Assert.DoesNotContain(platform.Requests, r => r.StartsWith("GET /files/") || r.StartsWith("POST /pdf/"));
                // An analytics event for the cancelled extract must still be posted.
                Assert.Contains(platform.Bodies, b => b.Contains("ux.windows.ditto.extract_process.canceled"));
            }
        }
    }
}
