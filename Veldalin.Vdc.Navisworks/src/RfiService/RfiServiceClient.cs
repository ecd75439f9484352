namespace Veldalin.Vdc.Navisworks.RfiService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RfiServiceClient : System.ServiceModel.DuplexClientBase<IRfiService>, IRfiService {
        
        public RfiServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public RfiServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public RfiServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public RfiServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public RfiServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetRfiManagers(long companyId, long projectId) {
            base.Channel.GetRfiManagers(companyId, projectId);
        }
        
        public System.Threading.Tasks.Task GetRfiManagersAsync(long companyId, long projectId) {
            return base.Channel.GetRfiManagersAsync(companyId, projectId);
        }
        
        public void PostRfi(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinRfi rfi) {
            base.Channel.PostRfi(companyId, projectId, rfi);
        }
        
        public System.Threading.Tasks.Task PostRfiAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinRfi rfi) {
            return base.Channel.PostRfiAsync(companyId, projectId, rfi);
        }
        
        public void GetRfi(long companyId, long projectId, long rfiId) {
            base.Channel.GetRfi(companyId, projectId, rfiId);
        }
        
        public System.Threading.Tasks.Task GetRfiAsync(long companyId, long projectId, long rfiId) {
            return base.Channel.GetRfiAsync(companyId, projectId, rfiId);
        }
        
        public void GetRfis(long companyId, long projectId) {
            base.Channel.GetRfis(companyId, projectId);
        }
        
        public System.Threading.Tasks.Task GetRfisAsync(long companyId, long projectId) {
            return base.Channel.GetRfisAsync(companyId, projectId);
        }
    }
}
