/*
 * Reads the attachment list out of a template's XML and turns it into download items for the
 * template's company, project and output directory. _GetAttachments finds every Attachments
 * element, skips those under a changeevent element unless the tool engine is change_events, and
 * deserializes each with one shared XmlSerializer. NewExtractAttachments reports blank attachment
 * names, drops those items, keeps one item per URL, and on any error logs a user-visible message
 * and returns an empty list instead of throwing.
 */
using Veldalin.DB.Repositories;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Veldalin.DB.Models;
using Veldalin.Ditto.Helpers;
using AttachmentInfo = Veldalin.Ditto.Models.AttachmentInfo;
using TemplateInfo = Veldalin.DB.Models.TemplateInfo;

namespace Veldalin.Ditto.Services
{
    public class AttachmentExtractor {
        private readonly IErrorLogger _errorLogger;
        private readonly IExtractsRepository _extractsRepository;
        private readonly XmlSerializer _serializer;

        public AttachmentExtractor(IErrorLogger errorLogger, IExtractsRepository extractsRepository) {
            _errorLogger = errorLogger;
            _extractsRepository = extractsRepository;
            // Built once and reused for every Attachments node, since each node is deserialized on
            // its own.
            _serializer = new XmlSerializer(typeof(Attachments));
        }
        public async Task<IEnumerable<AttachmentInfo>> NewExtractAttachments(TemplateInfo template, string toolEngineName)
        {
            try {
                var attachments = _GetAttachments(template.Xml, toolEngineName).ToList();
                // Blank names are only reported here; the filter below is what removes them.
                attachments.ForEach(a => {
                    if (string.IsNullOrWhiteSpace(a.Name)) {
                        BugsnagHelper.Error(new InvalidDataException("Empty attachment file name"),
                            ("Method", "AttachmentExtractor.NewExtractAttachments"),
                            ("url", a.Url ?? string.Empty),
                            ("Output Directory", template.OutputDirectory));
                    }
                });

                // The query is deferred and runs when the caller enumerates it, after this method
                // has returned. Every item in a group shares the same Url, so the ordering keeps
                // the original order and the first listed item wins among duplicates.
                return attachments.Select(attachment =>
                        new AttachmentInfo(
                            template.CompanyId, template.ProjectId, attachment.Name, attachment.Url, template.OutputDirectory
                        )
                    )
                    .Where(attachment => !string.IsNullOrWhiteSpace(attachment.FileName))
                    .GroupBy(x => x.Url)
                    .Select(g => g.OrderBy(y => y.Url).First());
            }
            catch (Exception e) 
            {
                // The logged message is built from the template's fields only; the exception
                // details go to Bugsnag below.
                string userVisibleError = Resources.ErrorExtractingAttachmentsFormat(template.Url, template.FileName, template.OutputDirectory);
                string toolName = _extractsRepository.GetToolName(template.ToolTypeId);
                await _errorLogger.LogError(userVisibleError, toolName);
                BugsnagHelper.Error(e,
                    ("Method", "AttachmentExtractor.NewExtractAttachments"),
                    ("Message", e.Message),
                    ("Inner Exception", e.InnerException?.Message ?? string.Empty),
                    ("Tool", toolName),
                    ("User Visible Error", userVisibleError));
            }

            return new List<AttachmentInfo>();
        }

        private IEnumerable<Attachment> _GetAttachments(string xml, string toolEngineName)
        {
            try
            {
                var attachments = new List<Attachment>();

                var doc = new XmlDocument();
                doc.LoadXml(xml);

                // Matches elements with exactly this case-sensitive name at any depth in the
                // document, not only directly under the root.
                var nodeList = doc.GetElementsByTagName("Attachments");

                if (nodeList.Count <= 0)
                    return attachments;

                for (var i = 0; i < nodeList.Count; i++)
                {
                    // Attachments belonging to a change event are kept only for the change_events
                    // engine; both names compare case-insensitively, and toolEngineName is read
                    // only in this case.
                    if (nodeList[i].ParentNode.Name.ToLower() == "changeevent" 
                        && toolEngineName.ToLower() != "change_events") 
                        continue;

                    // Each node's markup is written into its own stream so the serializer reads it
                    // as a whole document with Attachments as the root.
                    var stream = new MemoryStream();
                    var writer = new StreamWriter(stream);

                    stream.Position = 0;
                    writer.Write(nodeList[i].OuterXml);
                    // Flush pushes the buffered text into the stream before it is rewound; without
                    // it the serializer would read an empty or partial stream.
                    writer.Flush();
                    stream.Position = 0;

                    if (!(_serializer.Deserialize(stream) is Attachments attachmentList))
                        continue;
                     
                    // An Attachments element without children leaves the array null and adds
                    // nothing.
                    if (attachmentList.Attachment != null)
                        attachments.AddRange(attachmentList.Attachment);
                }
                return attachments;
            }
            catch (Exception e) 
            {
                BugsnagHelper.Error(e, ("Method", "AttachmentExtractor.GetAttachments"), ("Message", e.Message), ("Inner Exception", e.InnerException?.Message ?? string.Empty), ("Xml", xml));
                // Rethrown after reporting with the full XML, so the catch in
                // NewExtractAttachments logs the user error and returns an empty list.
                throw;
            }
        }
    }
}
