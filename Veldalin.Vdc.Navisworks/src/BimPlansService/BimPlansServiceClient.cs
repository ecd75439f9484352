#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.BimPlansService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimPlansServiceClient : System.ServiceModel.DuplexClientBase<IBimPlansService>, IBimPlansService {
        public BimPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public BimPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public BimPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimPlansServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void PostBimPlan(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan bimPlan) {
            base.Channel.PostBimPlan(companyId, projectId, bimPlan);
        }
        
        public System.Threading.Tasks.Task PostBimPlanAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan bimPlan) {
            return base.Channel.PostBimPlanAsync(companyId, projectId, bimPlan);
        }
        
        public void PostBimPlanBatch(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan[] bimPlans) {
            base.Channel.PostBimPlanBatch(companyId, projectId, bimPlans);
        }
        
        public System.Threading.Tasks.Task PostBimPlanBatchAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan[] bimPlans) {
            return base.Channel.PostBimPlanBatchAsync(companyId, projectId, bimPlans);
        }
        
        public void DeleteBimPlan(long companyId, long projectId, long bimPlanId) {
            base.Channel.DeleteBimPlan(companyId, projectId, bimPlanId);
        }
        
        public System.Threading.Tasks.Task DeleteBimPlanAsync(long companyId, long projectId, long bimPlanId) {
            return base.Channel.DeleteBimPlanAsync(companyId, projectId, bimPlanId);
        }
    }
}
#pragma warning restore 1591
