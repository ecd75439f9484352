namespace Veldalin.Vdc.Navisworks.CoordinationIssuesService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel.Channels;
    using Veldalin.Vdc.Utilities.VeldalinApiObjects;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class CoordinationIssuesServiceClient : DuplexClientBase<ICoordinationIssuesService>, ICoordinationIssuesService {

        public CoordinationIssuesServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public CoordinationIssuesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public CoordinationIssuesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public CoordinationIssuesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public CoordinationIssuesServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }

        public void GetIssue(long companyId, long projectId, long issueId) {
            base.Channel.GetIssue(companyId, projectId, issueId);
        }

        public System.Threading.Tasks.Task GetIssueAsync(long companyId, long projectId, long issueId) {
            return base.Channel.GetIssueAsync(companyId, projectId, issueId);
        }

        public void GetIssues(long companyId, long projectId, CoordinationIssueFilterItem[] sources) {
            base.Channel.GetIssues(companyId, projectId, sources);
        }

        public System.Threading.Tasks.Task GetIssuesAsync(long companyId, long projectId, CoordinationIssueFilterItem[] sources) {
            return base.Channel.GetIssuesAsync(companyId, projectId, sources);
        }

        public void SelectIssues(long companyId, long projectId, long coordinationIssueFileId, long[] ids) {
            base.Channel.SelectIssues(companyId, projectId, coordinationIssueFileId, ids);
        }

        public System.Threading.Tasks.Task SelectIssuesAsync(long companyId, long projectId, long coordinationIssueFileId, long[] ids) {
            return base.Channel.SelectIssuesAsync(companyId, projectId, coordinationIssueFileId, ids);
        }

        public void PatchIssue(long companyId, long projectId, CoordinationIssuePatch issue) {
            base.Channel.PatchIssue(companyId, projectId, issue);
        }

        public System.Threading.Tasks.Task PatchIssueAsync(long companyId, long projectId, CoordinationIssuePatch issue) {
            return base.Channel.PatchIssueAsync(companyId, projectId, issue);
        }

        public void PostIssue(long companyId, long projectId, CoordinationIssue issue) {
            base.Channel.PostIssue(companyId, projectId, issue);
        }

        public System.Threading.Tasks.Task PostIssueAsync(long companyId, long projectId, CoordinationIssue issue) {
            return base.Channel.PostIssueAsync(companyId, projectId, issue);
        }

        public void PostIssueAssignment(long companyId, long projectId, long issueId, long assigneeId) {
            base.Channel.PostIssueAssignment(companyId, projectId, issueId, assigneeId);
        }

        public System.Threading.Tasks.Task PostIssueAssignmentAsync(long companyId, long projectId, long issueId, long assigneeId) {
            return base.Channel.PostIssueAssignmentAsync(companyId, projectId, issueId, assigneeId);
        }

        public void SyncIssues(long companyId, long projectId, CoordinationIssue[] issues) {
            base.Channel.SyncIssues(companyId, projectId, issues);
        }

        public System.Threading.Tasks.Task SyncIssuesAsync(long companyId, long projectId, CoordinationIssue[] issues) {
            return base.Channel.SyncIssuesAsync(companyId, projectId, issues);
        }

        public void DeleteIssue(long companyId, CoordinationIssue issue) {
            base.Channel.DeleteIssue(companyId, issue);
        }

        public System.Threading.Tasks.Task DeleteIssueAsync(long companyId, CoordinationIssue issue) {
            return base.Channel.DeleteIssueAsync(companyId, issue);
        }

        public void LinkItem(long companyId, long projectId, long issueId, long itemId, string itemType) {
            base.Channel.LinkItem(companyId, projectId, issueId, itemId, itemType);
        }

        public System.Threading.Tasks.Task LinkItemAsync(long companyId, long projectId, long issueId, long itemId, string itemType) {
            return base.Channel.LinkItemAsync(companyId, projectId, issueId, itemId, itemType);
        }

        public void GetAssignees(long companyId, long projectId) {
            base.Channel.GetAssignees(companyId, projectId);
        }

        public System.Threading.Tasks.Task GetAssigneesAsync(long companyId, long projectId) {
            return base.Channel.GetAssigneesAsync(companyId, projectId);
        }

        public void GetAssigneeCompanies(long companyId, long projectId, long bimFileId) {
            base.Channel.GetAssigneeCompanies(companyId, projectId, bimFileId);
        }

        public System.Threading.Tasks.Task GetAssigneeCompaniesAsync(long companyId, long projectId, long bimFileId) {
            return base.Channel.GetAssigneeCompaniesAsync(companyId, projectId, bimFileId);
        }

        public void GetFilterAssignees(long companyId, long projectId, long bimfileId) {
            base.Channel.GetFilterAssignees(companyId, projectId, bimfileId);
        }

        public System.Threading.Tasks.Task GetFilterAssigneesAsync(long companyId, long projectId, long bimfileId) {
            return base.Channel.GetFilterAssigneesAsync(companyId, projectId, bimfileId);
        }

        public void GetFilterLocation(long companyId, long projectId, long bimfileId) {
            base.Channel.GetFilterLocation(companyId, projectId, bimfileId);
        }

        public System.Threading.Tasks.Task GetFilterLocationAsync(long companyId, long projectId, long bimfileId) {
            return base.Channel.GetFilterLocationAsync(companyId, projectId, bimfileId);
        }

        public void GetFilterSources(long companyId, long projectId) {
            base.Channel.GetFilterSources(companyId, projectId);
        }

        public System.Threading.Tasks.Task GetFilterSourcesAsync(long companyId, long projectId) {
            return base.Channel.GetFilterSourcesAsync(companyId, projectId);
        }

        public void ExportPdf(long companyId, long projectId, long coordinationIssueFileId) {
            base.Channel.ExportPdf(companyId, projectId, coordinationIssueFileId);
        }

        public System.Threading.Tasks.Task ExportPdfAsync(long companyId, long projectId, long coordinationIssueFileId) {
            return base.Channel.ExportPdfAsync(companyId, projectId, coordinationIssueFileId);
        }
    }
}
