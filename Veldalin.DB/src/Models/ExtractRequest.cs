/*
 * Records one extraction run for a company and project. It holds the tools extracted, the output
 * folder, the start and end times, and the execution status.
 */
using System;
using Veldalin.DB.Enums;

namespace Veldalin.DB.Models {

    public class ExtractRequest {

        [System.Obsolete("For Entity Framework use only. Please do not reference in application code.", true)]
        private ExtractRequest() { }

        public ExtractRequest(long companyId, long projectId, string extractedTools, 
            string outputFolder, DateTimeOffset startTime, ExecutionStatus executionStatus) {
            CompanyId = companyId;
            ProjectId = projectId;
            ExtractedTools = extractedTools;
            OutputFolder = outputFolder;
            StartTime = startTime;
            // A new request starts without an end time. EndTime stays null until something assigns
            // it.
            EndTime = null;
            ExecutionStatus = executionStatus;
        }

        public long Id { get; set; }
        public long CompanyId { get; set; }
        public long ProjectId { get; set; }
        /// <summary>
        /// ExtractedTools is kept as one plain string. Nothing here splits or checks its contents.
        /// </summary>
        public string? ExtractedTools { get; set; }
        public string? OutputFolder { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public ExecutionStatus ExecutionStatus { get; set; }
    }

}
