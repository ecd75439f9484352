#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.BimModelRevisionPlansService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimModelRevisionPlansServiceClient : System.ServiceModel.DuplexClientBase<IBimModelRevisionPlansService>, IBimModelRevisionPlansService {
        public BimModelRevisionPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public BimModelRevisionPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public BimModelRevisionPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimModelRevisionPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimModelRevisionPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void DeleteBimModelRevisionPlan(long companyId, long projectId, long bimModelRevisionPlanId) {
            base.Channel.DeleteBimModelRevisionPlan(companyId, projectId, bimModelRevisionPlanId);
        }
        
        public System.Threading.Tasks.Task DeleteBimModelRevisionPlanAsync(long companyId, long projectId, long bimModelRevisionPlanId) {
            return base.Channel.DeleteBimModelRevisionPlanAsync(companyId, projectId, bimModelRevisionPlanId);
        }
        
        public void GetBimModelRevisionPlans(long companyId, long projectId, long bimModelRevisionId) {
            base.Channel.GetBimModelRevisionPlans(companyId, projectId, bimModelRevisionId);
        }
        
        public System.Threading.Tasks.Task GetBimModelRevisionPlansAsync(long companyId, long projectId, long bimModelRevisionId) {
            return base.Channel.GetBimModelRevisionPlansAsync(companyId, projectId, bimModelRevisionId);
        }
        
        public void GetBimModelRevisionPlansByLevel(long companyId, long projectId, long[] bimLevelIds) {
            base.Channel.GetBimModelRevisionPlansByLevel(companyId, projectId, bimLevelIds);
        }
        
        public System.Threading.Tasks.Task GetBimModelRevisionPlansByLevelAsync(long companyId, long projectId, long[] bimLevelIds) {
            return base.Channel.GetBimModelRevisionPlansByLevelAsync(companyId, projectId, bimLevelIds);
        }
        
        public void PostBimModelRevisionPlans(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionPlan[] bimModelRevisionPlans) {
            base.Channel.PostBimModelRevisionPlans(companyId, projectId, bimModelRevisionPlans);
        }
        
        public System.Threading.Tasks.Task PostBimModelRevisionPlansAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionPlan[] bimModelRevisionPlans) {
            return base.Channel.PostBimModelRevisionPlansAsync(companyId, projectId, bimModelRevisionPlans);
        }
    }
}
#pragma warning restore 1591
