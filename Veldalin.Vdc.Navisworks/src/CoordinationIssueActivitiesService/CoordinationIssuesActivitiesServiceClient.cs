namespace Veldalin.Vdc.Navisworks.CoordinationIssueActivitiesService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel.Channels;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class CoordinationIssuesActivitiesServiceClient : DuplexClientBase<ICoordinationIssuesActivitiesService>, ICoordinationIssuesActivitiesService {

        public CoordinationIssuesActivitiesServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public CoordinationIssuesActivitiesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public CoordinationIssuesActivitiesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public CoordinationIssuesActivitiesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public CoordinationIssuesActivitiesServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }

        public void GetIssueFeed(long companyId, long projectId, long coordinationIssueId) {
            base.Channel.GetIssueFeed(companyId, projectId, coordinationIssueId);
        }

        public System.Threading.Tasks.Task GetIssueFeedAsync(long companyId, long projectId, long coordinationIssueId) {
            return base.Channel.GetIssueFeedAsync(companyId, projectId, coordinationIssueId);
        }

        public void GetProjectFeed(long companyId, long projectId) {
            base.Channel.GetProjectFeed(companyId, projectId);
        }

        public System.Threading.Tasks.Task GetProjectFeedAsync(long companyId, long projectId) {
            return base.Channel.GetProjectFeedAsync(companyId, projectId);
        }

        public void SelectFeed(long companyId, long projectId, long[] activityIds, long coordinationIssueId) {
            base.Channel.SelectFeed(companyId, projectId, activityIds, coordinationIssueId);
        }

        public System.Threading.Tasks.Task SelectFeedAsync(long companyId, long projectId, long[] activityIds, long coordinationIssueId) {
            return base.Channel.SelectFeedAsync(companyId, projectId, activityIds, coordinationIssueId);
        }
    }
}
