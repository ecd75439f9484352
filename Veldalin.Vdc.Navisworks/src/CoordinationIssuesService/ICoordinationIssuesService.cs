#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.CoordinationIssuesService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CoordinationIssuesService.ICoordinationIssuesService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.CoordinationIssuesService.ICoordinationIssuesServiceCallback))]
    public interface ICoordinationIssuesService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetIssue")]
        void GetIssue(long companyId, long projectId, long issueId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetIssue")]
        System.Threading.Tasks.Task GetIssueAsync(long companyId, long projectId, long issueId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetIssues")]
        void GetIssues(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueFilterItem[] sources);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetIssues")]
        System.Threading.Tasks.Task GetIssuesAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueFilterItem[] sources);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/SelectIssues")]
        void SelectIssues(long companyId, long projectId, long coordinationIssueFileId, long[] ids);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/SelectIssues")]
        System.Threading.Tasks.Task SelectIssuesAsync(long companyId, long projectId, long coordinationIssueFileId, long[] ids);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/PatchIssue")]
        void PatchIssue(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssuePatch issue);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/PatchIssue")]
        System.Threading.Tasks.Task PatchIssueAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssuePatch issue);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/PostIssue")]
        void PostIssue(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue issue);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/PostIssue")]
        System.Threading.Tasks.Task PostIssueAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue issue);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/PostIssueAssignment")]
        void PostIssueAssignment(long companyId, long projectId, long issueId, long assigneeId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/PostIssueAssignment")]
        System.Threading.Tasks.Task PostIssueAssignmentAsync(long companyId, long projectId, long issueId, long assigneeId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/SyncIssues")]
        void SyncIssues(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue[] issues);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/SyncIssues")]
        System.Threading.Tasks.Task SyncIssuesAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue[] issues);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/DeleteIssue")]
        void DeleteIssue(long companyId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue issue);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/DeleteIssue")]
        System.Threading.Tasks.Task DeleteIssueAsync(long companyId, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue issue);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/LinkItem")]
        void LinkItem(long companyId, long projectId, long issueId, long itemId, string itemType);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/LinkItem")]
        System.Threading.Tasks.Task LinkItemAsync(long companyId, long projectId, long issueId, long itemId, string itemType);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetAssignees")]
        void GetAssignees(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetAssignees")]
        System.Threading.Tasks.Task GetAssigneesAsync(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetAssigneeCompanies")]
        void GetAssigneeCompanies(long companyId, long projectId, long bimFileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetAssigneeCompanies")]
        System.Threading.Tasks.Task GetAssigneeCompaniesAsync(long companyId, long projectId, long bimFileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetFilterAssignees")]
        void GetFilterAssignees(long companyId, long projectId, long bimfileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetFilterAssignees")]
        System.Threading.Tasks.Task GetFilterAssigneesAsync(long companyId, long projectId, long bimfileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetFilterLocation")]
        void GetFilterLocation(long companyId, long projectId, long bimfileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetFilterLocation")]
        System.Threading.Tasks.Task GetFilterLocationAsync(long companyId, long projectId, long bimfileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetFilterSources")]
        void GetFilterSources(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/GetFilterSources")]
        System.Threading.Tasks.Task GetFilterSourcesAsync(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/ExportPdf")]
        void ExportPdf(long companyId, long projectId, long coordinationIssueFileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/ExportPdf")]
        System.Threading.Tasks.Task ExportPdfAsync(long companyId, long projectId, long coordinationIssueFileId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ICoordinationIssuesServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnGetIssue")]
        void OnGetIssue(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue issue, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnGetIssues")]
        void OnGetIssues(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue[] issues, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnSelectIssues")]
        void OnSelectIssues(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue[] issues, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnPatchIssue")]
        void OnPatchIssue(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssuePatch issue, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnPostIssue")]
        void OnPostIssue(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue issue, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnPostIssueAssignment")]
        void OnPostIssueAssignment(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueAssignment coordinationIssueAssignment, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnSyncIssues")]
        void OnSyncIssues(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue[] successes, Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue[] failures, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnDeleteIssue")]
        void OnDeleteIssue(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssue issue, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnLinkItem")]
        void OnLinkItem(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueLinkedItem linkedItem, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnGetAssignees")]
        void OnGetAssignees(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueUser[] assignees, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnGetAssigneeCompanies")]
        void OnGetAssigneeCompanies(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueCompany[] assigneeCompanies, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnGetFilterAssignees")]
        void OnGetFilterAssignees(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueFilterItem[] items, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnGetFilterLocations")]
        void OnGetFilterLocations(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueFilterItem[] items, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnGetFilterSources")]
        void OnGetFilterSources(Veldalin.Vdc.Utilities.VeldalinApiObjects.CoordinationIssueFilterItem[] items, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesService/OnExportPdf")]
        void OnExportPdf(bool success);
    }
}

#pragma warning restore 1591
