/*
 * Turns each page of inspection extracts into repository rows: one row per inspection, holding its
 * XML and the page's PDF template. When attachments are selected, it also adds one row per
 * attachment. Pages are fetched 100 records at a time. EnqueueExtractPageAsync overrides the
 * inherited page handling so each output folder is named from the inspection XML. A failure on any
 * inspection is logged, reported and rethrown, which ends the processing of that page.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Veldalin.Api;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers
{
    internal class InspectionsToolHandler : ExtractToolHandler<InspectionsVm>
    {
        public InspectionsToolHandler(IVeldalinClient client, IErrorLogger errorLogger, AttachmentExtractor attachmentExtractor,
            AnalyticsService analyticsService, LaunchDarklyService launchDarklyService,
            IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
            : base(client, errorLogger, attachmentExtractor, analyticsService, launchDarklyService, extractsRepository, apiGatekeeper)
        {
        }

        /// <summary>
        /// Overrides the inherited page size, so GetInspections is asked for 100 inspections per
        /// page.
        /// </summary>
        protected override int PageSize => 100;

        protected override async Task<ResultPage> GetPagedExtractsModelAsync(InspectionsVm toolVm, long projectId, int pageNumber, CancellationToken cancellationToken)
        {
            return new ResultPage(await ApiGatekeeper.ExecuteApiAsync(() =>
               VeldalinClient.Extracts.GetInspections(projectId, pageNumber, PageSize, CultureInfo.CurrentCulture.Name, cancellationToken))
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Works through the page in order, inserting the template row and any attachment rows for
        /// one inspection before moving to the next.
        /// </summary>
        protected override async Task EnqueueExtractPageAsync(InspectionsVm toolVm, long extractRequestId, long companyId, long projectId, string outDirectory, ResultPage resultPage, CancellationToken token)
        {
            // A null page, null data, or a null or empty XmlExtracts array leaves nothing to
            // insert, so the method returns without touching the repository.
            if (resultPage?.Data?.XmlExtracts == null || resultPage.Data.XmlExtracts.Length == 0) { return; }

            var page = resultPage.Data;
            var numExtracts = page.XmlExtracts.Length;

            for (var i = 0; i < numExtracts; ++i)
            {
                try
                {
                    // Checked once per inspection, so cancellation stops the loop before the next
                    // insert rather than partway through one.
                    token.ThrowIfCancellationRequested();
                    var extract = page.XmlExtracts[i];

                    // inspections are overwritten sometimes, so put IDs in the folder name.
                    string inspectionNumber = GetInspectionNumberFromXml(extract.Xml, "Number");
                    // Prefers the Name element of the XML. When that element is absent or blank,
                    // it falls back to the extract's own Name with surrounding spaces trimmed.
                    var templateName = GetInspectionNumberFromXml(extract.Xml, "Name") ?? extract.Name.Trim();
                    // For Name "Daily Check" and Number "42", the folder becomes Daily Check_42.
                    // Without a number it is just Daily Check. Characters not allowed in file
                    // names become underscores.
                    var folderName = ToFolderName(string.IsNullOrEmpty(inspectionNumber)
                        ? templateName
                        : $"{templateName}_{inspectionNumber}");

                    // The folder is joined under outDirectory with a backslash separator and
                    // passed through _ResolveDuplicates before being stored.
                    string baseOutputDirectory = _ResolveDuplicates($@"{outDirectory}\{folderName}");

                    // The returned record describes this inspection and is what the attachment
                    // extractor receives below. Every inspection on the page shares the page-level
                    // PDF template URL, UUID and name.
                    var templateInfo = ExtractsRepository.Insert(extractRequestId, toolVm.ToolTypeId, companyId, projectId, extract.Id, page.PdfTemplate.Url,
                                                     folderName, baseOutputDirectory, extract.Xml, page.PdfTemplate.Uuid, page.PdfTemplate.Name);

                    if (toolVm.AttachmentOptionVm.IsSelected)
                    {
                        // Each attachment gets its own row with its URL, file name and output
                        // directory, tied to the same request, tool, company and project.
                        var attachments = await _attachmentExtractor.NewExtractAttachments(templateInfo, toolVm.ToolEngineName);
                        foreach (var info in attachments)
                        {
                            ExtractsRepository.Insert(extractRequestId, toolVm.ToolTypeId, companyId, projectId, info.Url, info.FileName, info.OutputDirectory);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown unchanged, so it is neither logged nor reported as
                    // an error.
                    throw;
                }
                catch (Exception e)
                {
                    // Any other failure is logged with a user-facing message built from the tool
                    // name and sent to Bugsnag with context. It is then rethrown, so the remaining
                    // inspections on this page are not processed.
                    var userVisibleError = Resources.ErrorHandlingTemplateFormat(toolVm.Name);
                    await ErrorLogger.LogError(userVisibleError, toolVm.Name);
                    BugsnagHelper.Error(e, new (string, object)[]
                    {
                        ("Method", "InspectionsToolHandler.ExecuteAsync (handling template)"),
                        ("User Visible Error", userVisibleError),
                        ("Tool", toolVm.Name)
                    });
                    throw;
                }
            }
        }

        /// <summary>
        /// Replaces every character that Path.GetInvalidFileNameChars reports with an underscore,
        /// so "A/B" becomes "A_B". A null name stays null.
        /// </summary>
        private static string ToFolderName(string name)
        {
            if (name == null) return null;

            var invalid = Path.GetInvalidFileNameChars();
            var chars = name.ToCharArray();
            for (var i = 0; i < chars.Length; ++i)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }

            var result = new string(chars);
            // A name of exactly . or .. would refer to the current or parent directory, so its
            // dots become underscores: . gives _ and .. gives __.
            return result == "." || result == ".." ? result.Replace('.', '_') : result;
        }

        /// <summary>
        /// Returns the trimmed text of the child element named by field under a root named
        /// Inspection. For example, it returns 7 from &lt;Inspection&gt;&lt;Number&gt; 7
        /// &lt;/Number&gt;&lt;/Inspection&gt;. It is used for both the Number and Name fields.
        /// </summary>
        private string GetInspectionNumberFromXml(string xml, string field)
        {
            try
            {
                if (string.IsNullOrEmpty(xml)) return null;

                var doc = XDocument.Parse(xml, LoadOptions.None);

                // The root is compared with a name that has no namespace, so an Inspection root in
                // a namespace gives null.
                if (doc.Root?.Name == "Inspection")
                {
                    var element = doc.Root.Element(field);
                    // An element that is missing, empty or only whitespace gives null, which lets
                    // callers fall back to another value.
                    if (element != null && !string.IsNullOrWhiteSpace(element.Value))
                    {
                        return element.Value.Trim();
                    }
                }
                return null;
            }
            catch (System.Exception e)
            {
                // Malformed XML is reported to Bugsnag along with the XML text and is not
                // rethrown, so a parse failure also yields null.
                BugsnagHelper.Error(e, new (string, object)[]
                {
                    ("Method", "InspectionsToolHandler.GetInspectionNumberFromXml"),
                    ("Xml", xml?.ToString())
                });
            }

            return null;
        }
    }
}
