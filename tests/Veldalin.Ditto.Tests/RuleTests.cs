/*
 * Pins down filename rules, duplicate renaming, disk-full detection and downloads. The filename
 * and duplicate checks call FilenameHelper's static methods directly. FilenameHelper keeps its
 * duplicate counts between calls until Reset, so those checks depend on call order. The download
 * test serves files from a FakePlatform. It checks that a path longer than 260 characters can be
 * written and that HTTP failures map to different exception types.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Exceptions;
using Veldalin.Ditto.Exceptions;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Services;
using Xunit;

namespace Veldalin.Ditto.Tests
{
    public class RuleTests
    {
        [Fact]
        public void FileNames_AreSanitised_AndPathSegmentsTrimmed()
        {
            // A slash becomes an underscore and the space before the extension is dropped;
            // all-blank input gives an empty name.
            Assert.Equal("a_b.pdf", FilenameHelper.GetSafeFilename("a/b .pdf"));
            Assert.Equal(string.Empty, FilenameHelper.GetSafeFilename("  "));
            // Number and name are trimmed and joined with " - "; a blank number leaves only the
            // name.
            Assert.Equal("42 - Tower", FilenameHelper.GetProjectExtractsDirectory("42 ", " Tower"));
            Assert.Equal("Tower", FilenameHelper.GetProjectExtractsDirectory(" ", " Tower "));
            // Segments are split on both slash kinds, empty segments are dropped, and trailing
            // spaces and dots are trimmed. For example, "Docs . " gives "Docs" and "Plans." gives
            // "Plans".
            Assert.Equal(Path.Combine("/r", "Docs", "Plans", "a b.pdf"), FilenameHelper.GetSafePathName("/r/Docs . //Plans.\\a b .pdf"));
        }

        [Fact]
        public void DuplicateFileNames_GetNumberedSuffixes_UntilReset_AndGiveUpAt300()
        {
            FilenameHelper.Reset();
            // The first use of a name in a folder keeps it. Later uses, compared without regard to
            // case, get _1, _2 and so on, in the caller's casing.
            Assert.Equal(Path.Combine("/r", "Plan.pdf"), FilenameHelper.RenameFileNameIfDuplicate("/r", "Plan.pdf", out var renamed));
            Assert.False(renamed);
            Assert.Equal("/r\\plan_1.pdf", FilenameHelper.RenameFileNameIfDuplicate("/r", "plan.pdf", out renamed));
            Assert.True(renamed);
            Assert.Equal("/r\\Plan_2.pdf", FilenameHelper.RenameFileNameIfDuplicate("/r", "Plan.pdf", out _));

            // These calls take suffixes _3 to _299, so the next call would need _300 and throws
            // instead.
            for (var i = 3; i < 300; i++) FilenameHelper.RenameFileNameIfDuplicate("/r", "Plan.pdf", out _);
            Assert.Throws<VeldalinException>(() => FilenameHelper.RenameFileNameIfDuplicate("/r", "Plan.pdf", out _));

            // After Reset, the same name counts as new again.
            FilenameHelper.Reset();
            FilenameHelper.RenameFileNameIfDuplicate("/r", "Plan.pdf", out renamed);
            Assert.False(renamed);
        }

        [Fact]
        public void DiskFull_IsRecognisedByHResultOrMessage_Only()
        {
            // Either of these two HResult values counts as disk full, and so does the disk-space
            // message on an IOException. A different IOException, or a plain Exception with that
            // message, does not.
            Assert.True(new IOException("x", unchecked((int)0x80070070)).IsDiskFull());
            Assert.True(new IOException("x", unchecked((int)0x80070027)).IsDiskFull());
            Assert.True(new IOException("There is not enough space on the disk.").IsDiskFull());
            Assert.False(new PathTooLongException("The specified path is too long.").IsDiskFull());
            Assert.False(new Exception("not enough space on the disk").IsDiskFull());
        }

        [Fact]
        public async Task Download_ToAPathBeyond260Chars_Works_AndHttpErrorsAreSorted()
        {
            using (var platform = new FakePlatform())
            {
                platform.File("/files/a.pdf", "pdf");
                platform.On("GET /files/gone", (r, b) => (410, "", null));
                platform.On("GET /files/busy", (r, b) => (503, "", null));
                var downloads = new FileDownloadService(new OAuthSessionService());
                // Two 120-character folders push the full path past 260 characters.
                var target = Path.Combine(TestHost.NewDir("long"), new string('d', 120), new string('e', 120), "a.pdf");

                // The returned 3 equals the length of the served "pdf" body.
                Assert.Equal(3, await downloads.DownloadUrlAsync(new Uri(platform.Url + "/files/a.pdf"), target, CancellationToken.None));
                Assert.Equal("pdf", File.ReadAllText(target));

                // A 410 surfaces as FileNotAccessibleException carrying the status, while a 503
                // stays a plain HttpRequestException.
                var gone = await Assert.ThrowsAsync<FileNotAccessibleException>(() => downloads.DownloadUrlAsync(new Uri(platform.Url + "/files/gone"), target + "2", CancellationToken.None));
                Assert.Equal(HttpStatusCode.Gone, gone.StatusCode);
                await Assert.ThrowsAsync<HttpRequestException>(() => downloads.DownloadUrlAsync(new Uri(platform.Url + "/files/busy"), target + "3", CancellationToken.None));
                // The loopback host is not on the allow list, while the named service host is.
                Assert.False(downloads.IsAllowListHost("127.0.0.1"));
                Assert.True(downloads.IsAllowListHost("files.service.example"));
            }
        }
    }
}
