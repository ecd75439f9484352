/*
 * Stores and queries extract requests, the attachment, template and drawing items recorded under
 * them, and the tool types those items belong to. Reads go through the resolver's Read and writes
 * through DoAndSave, each call with its own delegate. Items are inserted unprocessed and fetched
 * in bounded batches of unprocessed rows per request and tool. The Update methods then flag them
 * processed and the Delete methods remove them, while the count methods report totals per request
 * or per request and tool. Requests older than a given number of days are purged by start time.
 */
using Veldalin.DB.Contexts;
using Veldalin.DB.Enums;
using Veldalin.DB.Extensions;
using Veldalin.DB.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldalin.DB.Repositories
{
    public class ExtractsRepository : IExtractsRepository
    {
        /// <summary>
        /// Only route to the database; every method hands it a delegate that receives an
        /// ApplicationContext.
        /// </summary>
        private readonly IDbContextResolver<ApplicationContext> _dbContextResolver;

        public ExtractsRepository(IDbContextResolver<ApplicationContext> dbContextResolver)
        {
            _dbContextResolver = dbContextResolver;
        }

        /// <summary>
        /// Counts a request's attachments across all tool types and processed states; an id with no
        /// rows yields 0.
        /// </summary>
        public int GetAttachmentsCount(long extractRequestId)
        {
            return _dbContextResolver.Read(
                context => context
                    .Attachments
                    .Count(attachment => attachment.ExtractRequestId == extractRequestId));
        }

        public int GetTemplatesCount(long extractRequestId)
        {
            return _dbContextResolver.Read(
                context => context
                    .Templates
                    .Count(template => template.ExtractRequestId == extractRequestId));
        }

        public int GetDrawingsCount(long extractRequestId)
        {
            return _dbContextResolver.Read(
                context => context
                    .Drawings
                    .Count(drawing => drawing.ExtractRequestId == extractRequestId));
        }

        /// <summary>
        /// Three separate count queries, one per item table, each keeping only rows for this
        /// request and tool whose IsProcessed is true, summed in one Read; e.g. 2 attachments, 0
        /// templates and 3 drawings give 5.
        /// </summary>
        public int GetFailuresCount(long extractRequestId, long toolTypeId)
        {
            return _dbContextResolver.Read(
                context =>
                {
                    return
                        context
                            .Attachments
                            .Count(attachment => attachment.ExtractRequestId == extractRequestId &&
                                                 attachment.ToolTypeId == toolTypeId &&
                                                 attachment.IsProcessed) +
                        context
                            .Templates
                            .Count(template => template.ExtractRequestId == extractRequestId &&
                                               template.ToolTypeId == toolTypeId &&
                                               template.IsProcessed) +
                        context
                            .Drawings
                            .Count(drawing => drawing.ExtractRequestId == extractRequestId &&
                                              drawing.ToolTypeId == toolTypeId &&
                                              drawing.IsProcessed);
                });
        }

        /// <summary>
        /// Same three-table sum as GetFailuresCount but without the IsProcessed filter, so it is
        /// the total item count for the request and tool.
        /// </summary>
        public int GetToolItemCount(long extractRequestId, long toolTypeId)
        {
            return _dbContextResolver.Read(
                context =>
                {
                    return
                        context
                            .Attachments
                            .Count(attachment => attachment.ExtractRequestId == extractRequestId &&
                                                 attachment.ToolTypeId == toolTypeId) +
                        context
                            .Templates
                            .Count(template => template.ExtractRequestId == extractRequestId &&
                                               template.ToolTypeId == toolTypeId) +
                        context
                            .Drawings
                            .Count(drawing => drawing.ExtractRequestId == extractRequestId &&
                                              drawing.ToolTypeId == toolTypeId);
                });
        }

        /// <summary>
        /// Returns at most maxCount unprocessed attachments; e.g. with 25 pending and maxCount 10,
        /// three calls give 10, 10 and 5 only if each batch is marked by UpdateAttachment or
        /// deleted in between, otherwise the same rows can come back.
        /// </summary>
        public IList<AttachmentInfo> GetAttachments(long extractRequestId, long toolTypeId, int maxCount)
        {
            return _dbContextResolver.Read(
                context =>
                    context
                        .Attachments
                        .Where(attachment => attachment.ExtractRequestId == extractRequestId &&
                                             attachment.ToolTypeId == toolTypeId && !attachment.IsProcessed)
                        .Take(maxCount)
                        .ToList());
        }

        /// <summary>
        /// Template counterpart of the batched attachment query, with the same unprocessed filter
        /// and maxCount cap.
        /// </summary>
        public IList<TemplateInfo> GetTemplates(long extractRequestId, long toolTypeId, int maxCount)
        {
            return _dbContextResolver.Read(
                context =>
                    context
                        .Templates
                        .Where(template => template.ExtractRequestId == extractRequestId &&
                                             template.ToolTypeId == toolTypeId && !template.IsProcessed)
                        .Take(maxCount)
                        .ToList());
        }

        public IList<DrawingInfo> GetDrawings(long extractRequestId, long toolTypeId, int maxCount)
        {
            return _dbContextResolver.Read(
                context =>
                    context
                        .Drawings
                        .Where(drawing =>
                            drawing.ExtractRequestId == extractRequestId &&
                            drawing.ToolTypeId == toolTypeId && !drawing.IsProcessed)
                        .Take(maxCount)
                        .ToList());
        }

        /// <summary>
        /// Unbounded overload: every attachment of the request, whatever its tool type or processed
        /// state.
        /// </summary>
        public IList<AttachmentInfo> GetAttachments(long extractRequestId)
        {
            return _dbContextResolver.Read(
                context =>
                    context
                        .Attachments
                        .Where(attachment => attachment.ExtractRequestId == extractRequestId)
                        .ToList());
        }

        public IList<TemplateInfo> GetTemplates(long extractRequestId)
        {
            return _dbContextResolver.Read(
                context =>
                    context
                        .Templates
                        .Where(template => template.ExtractRequestId == extractRequestId)
                        .ToList());
        }

        public IList<DrawingInfo> GetDrawings(long extractRequestId)
        {
            return _dbContextResolver.Read(
                context =>
                    context
                        .Drawings
                        .Where(drawing => drawing.ExtractRequestId == extractRequestId)
                        .ToList());
        }

        public IList<ToolType> GetToolTypes()
        {
            return _dbContextResolver.Read(context => context.ToolTypes.ToList());
        }

        /// <summary>
        /// SingleOrDefault returns null when no tool type has this id and throws if more than one
        /// does; the null-conditional then yields a null name.
        /// </summary>
        public string GetToolName(long toolTypeId)
        {
            return _dbContextResolver.Read(
                context =>
                {
                    return context.ToolTypes.SingleOrDefault(tool => tool.ToolTypeId == toolTypeId)?.Name;
                });
        }

        public ExtractRequest Insert(
            long companyId,
            long projectId,
            string extractedTools,
            string outputFolder,
            DateTimeOffset startTime)
        {
            // Every new request starts in the Running state; EndTime is set later by
            // UpdateExtractStatus.
            var record = new ExtractRequest(
                companyId,
                projectId,
                extractedTools,
                outputFolder,
                startTime,
                ExecutionStatus.Running);

            // The added record is returned from the delegate so the caller gets the instance that
            // was passed to SaveChanges, including any key set on save.
            return _dbContextResolver.DoAndSave(
                context =>
                {
                    context.ExtractRequests.Add(record);
                    context.SaveChanges();

                    return record;
                });
        }

        /// <summary>
        /// serverId may be null and is stored as given; all text arguments pass through to
        /// TemplateInfo unchecked.
        /// </summary>
        public TemplateInfo Insert(
            long extractRequestId,
            long toolTypeId,
            long companyId,
            long projectId,
            long? serverId,
            string url,
            string fileName,
            string outputDirectory,
            string xml,
            string uuid,
            string templateName)
        {
            var record = new TemplateInfo(
                extractRequestId,
                toolTypeId,
                companyId,
                projectId,
                serverId,
                url,
                fileName,
                outputDirectory,
                xml,
                uuid,
                templateName);

            return _dbContextResolver.DoAndSave(
                context =>
                {
                    context.Templates.Add(record);
                    context.SaveChanges();

                    return record;
                });
        }

        public AttachmentInfo Insert(
            long extractRequestId,
            long toolTypeId,
            long companyId,
            long projectId,
            string url,
            string fileName,
            string outputDirectory)
        {
            var record = new AttachmentInfo(
                extractRequestId,
                toolTypeId,
                companyId,
                projectId,
                url,
                fileName,
                outputDirectory);

            return _dbContextResolver.DoAndSave(
                context =>
                {
                    context.Attachments.Add(record);
                    context.SaveChanges();

                    return record;
                });
        }

        public DrawingInfo Insert(
            long extractRequestId,
            long toolTypeId,
            long companyId,
            long projectId,
            string url,
            string fileName,
            string outputDirectory,
            string drawingRevision,
            bool processAttachments)
        {
            var record = new DrawingInfo(
                extractRequestId,
                toolTypeId,
                companyId,
                projectId,
                url,
                fileName,
                outputDirectory,
                drawingRevision,
                processAttachments);

            return _dbContextResolver.DoAndSave(
                context =>
                {
                    context.Drawings.Add(record);
                    context.SaveChanges();

                    return record;
                });
        }

        /// <summary>
        /// Unlike the item inserts, the caller supplies the tool type id, so inserting an id that
        /// already exists depends on the table's key constraints.
        /// </summary>
        public ToolType Insert(long toolTypeId, string name, string toolEngineName)
        {
            var record = new ToolType(
                toolTypeId,
                name,
                toolEngineName);

            return _dbContextResolver.DoAndSave(
                context =>
                {
                    context.ToolTypes.Add(record);
                    context.SaveChanges();

                    return record;
                });
        }

        public void DeleteExtractRequests(int daysOlder)
        {
            // Taken once before the delegate so every request is compared against the same
            // instant.
            var now = DateTimeOffset.UtcNow;

            _dbContextResolver.DoAndSave(
                context =>
                {
                    // AsEnumerable loads all extract requests into memory and filters there; Days
                    // is the whole-day part of the span and must be strictly greater, e.g. with
                    // daysOlder 7 a request started 7 days 23 hours ago gives 7 and is kept, while
                    // 8 days 1 hour gives 8 and is deleted.
                    var requests = context.ExtractRequests.AsEnumerable().Where(request => (now.Subtract(request.StartTime).Days > daysOlder));

                    // No request old enough means no RemoveRange and no SaveChanges.
                    if (!requests.Any()) return;

                    context.ExtractRequests.RemoveRange(requests);
                    context.SaveChanges();
                });
        }

        public void DeleteAttachment(long id)
        {
            _dbContextResolver.DoAndSave(
                context =>
                {
                    // An id with no row returns silently; SingleOrDefault would throw only if the
                    // id matched several rows.
                    var attachment = context.Attachments.SingleOrDefault(a => a.Id == id);

                    if (attachment == null) return;

                    context.Attachments.Remove(attachment);
                    context.SaveChanges();
                });
        }

        public void DeleteTemplate(long id)
        {
            _dbContextResolver.DoAndSave(
                context =>
                {
                    var template = context.Templates.SingleOrDefault(a => a.Id == id);

                    if (template == null) return;

                    context.Templates.Remove(template);
                    context.SaveChanges();
                });
        }

        public void DeleteDrawing(long id)
        {
            _dbContextResolver.DoAndSave(
                context =>
                {
                    var drawing = context.Drawings.SingleOrDefault(a => a.Id == id);

                    if (drawing == null) return;

                    context.Drawings.Remove(drawing);
                    context.SaveChanges();
                });
        }

        /// <summary>
        /// Stamps EndTime with the current UTC time whatever status is passed, including Running;
        /// an unknown id changes nothing.
        /// </summary>
        public void UpdateExtractStatus(long id, ExecutionStatus executionStatus)
        {
            _dbContextResolver
                .DoAndSave(
                    context =>
                    {
                        var record = context.ExtractRequests.SingleOrDefault(model => model.Id == id);

                        if (record == null) return;
                        // The delegate only edits the tracked entity and does not call SaveChanges
                        // itself, unlike the insert and delete methods.
                        record.EndTime = DateTimeOffset.UtcNow;
                        record.ExecutionStatus = executionStatus;

                    });
        }

        /// <summary>
        /// Marks one attachment processed so the batched GetAttachments no longer returns it; an
        /// unknown id is ignored.
        /// </summary>
        public void UpdateAttachment(long id)
        {
            _dbContextResolver
                .DoAndSave(
                    context =>
                    {
                        var record = context.Attachments.SingleOrDefault(model => model.Id == id);

                        if (record == null) return;
                        record.IsProcessed = true;
                    });
        }

        public void UpdateTemplate(long id)
        {
            _dbContextResolver
                .DoAndSave(
                    context =>
                    {
                        var record = context.Templates.SingleOrDefault(model => model.Id == id);

                        if (record == null) return;
                        record.IsProcessed = true;
                    });
        }

        /// <summary>
        /// Marks the drawing processed and optionally replaces its Url.
        /// </summary>
        public void UpdateDrawing(long id, string url)
        {
            _dbContextResolver
                .DoAndSave(
                    context =>
                    {
                        var record = context.Drawings.SingleOrDefault(model => model.Id == id);

                        if (record == null) return;

                        // A null, empty or whitespace url keeps the stored Url; only the processed
                        // flag changes then.
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            record.Url = url;
                        }

                        record.IsProcessed = true;
                    });
        }
    }
}
