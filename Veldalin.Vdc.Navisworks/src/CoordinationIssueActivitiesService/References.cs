namespace Veldalin.Vdc.Navisworks.CoordinationIssueActivitiesService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CoordinationIssueActivitiesService.ICoordinationIssuesActivitiesService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.CoordinationIssueActivitiesService.ICoordinationIssuesActivitiesServiceCallback))]
    public interface ICoordinationIssuesActivitiesService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/GetIssueFeed")]
        void GetIssueFeed(long companyId, long projectId, long coordinationIssueId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/GetIssueFeed")]
        System.Threading.Tasks.Task GetIssueFeedAsync(long companyId, long projectId, long coordinationIssueId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/GetProjectFeed")]
        void GetProjectFeed(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/GetProjectFeed")]
        System.Threading.Tasks.Task GetProjectFeedAsync(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/SelectFeed")]
        void SelectFeed(long companyId, long projectId, long[] activityIds, long coordinationIssueId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/SelectFeed")]
        System.Threading.Tasks.Task SelectFeedAsync(long companyId, long projectId, long[] activityIds, long coordinationIssueId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ICoordinationIssuesActivitiesServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/OnGetIssueFeed")]
        void OnGetIssueFeed(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinActivity[] activities, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/OnGetProjectFeed")]
        void OnGetProjectFeed(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinActivity[] activities, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICoordinationIssuesActivitiesService/OnSelectFeed")]
        void OnSelectFeed(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinActivity[] activities, bool success);
    }
}
