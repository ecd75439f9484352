#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.BimLevelsService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimLevelsServiceClient : System.ServiceModel.DuplexClientBase<IBimLevelsService>, IBimLevelsService {
        public BimLevelsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public BimLevelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public BimLevelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimLevelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimLevelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void PostBimLevel(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel bimLevel) {
            base.Channel.PostBimLevel(companyId, projectId, bimLevel);
        }
        
        public System.Threading.Tasks.Task PostBimLevelAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel bimLevel) {
            return base.Channel.PostBimLevelAsync(companyId, projectId, bimLevel);
        }
        
        public void PatchBimLevel(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel bimLevel) {
            base.Channel.PatchBimLevel(companyId, projectId, bimLevel);
        }
        
        public System.Threading.Tasks.Task PatchBimLevelAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel bimLevel) {
            return base.Channel.PatchBimLevelAsync(companyId, projectId, bimLevel);
        }
        
        public void GetBimLevels(long companyId, long projectId, long bimfileId) {
            base.Channel.GetBimLevels(companyId, projectId, bimfileId);
        }
        
        public System.Threading.Tasks.Task GetBimLevelsAsync(long companyId, long projectId, long bimfileId) {
            return base.Channel.GetBimLevelsAsync(companyId, projectId, bimfileId);
        }
        
        public void PostBimLevels(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel[] bimLevel) {
            base.Channel.PostBimLevels(companyId, projectId, bimLevel);
        }
        
        public System.Threading.Tasks.Task PostBimLevelsAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel[] bimLevel) {
            return base.Channel.PostBimLevelsAsync(companyId, projectId, bimLevel);
        }
        
        public void DeleteLevel(long companyId, long projectId, long levelId) {
            base.Channel.DeleteLevel(companyId, projectId, levelId);
        }
        
        public System.Threading.Tasks.Task DeleteLevelAsync(long companyId, long projectId, long levelId) {
            return base.Channel.DeleteLevelAsync(companyId, projectId, levelId);
        }
    }
}
#pragma warning restore 1591
