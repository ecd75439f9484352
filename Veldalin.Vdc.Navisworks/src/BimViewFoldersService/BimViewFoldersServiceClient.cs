#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.BimViewFoldersService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimViewFoldersServiceClient : System.ServiceModel.DuplexClientBase<IBimViewFoldersService>, IBimViewFoldersService {
        public BimViewFoldersServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public BimViewFoldersServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public BimViewFoldersServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimViewFoldersServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimViewFoldersServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetBimViewFolders(long companyId, long projectId, long bimFileId) {
            base.Channel.GetBimViewFolders(companyId, projectId, bimFileId);
        }
        
        public System.Threading.Tasks.Task GetBimViewFoldersAsync(long companyId, long projectId, long bimFileId) {
            return base.Channel.GetBimViewFoldersAsync(companyId, projectId, bimFileId);
        }
        
        public void PostNestedBimViewFolders(long companyId, long projectId, string[][] paths, long bimFileId) {
            base.Channel.PostNestedBimViewFolders(companyId, projectId, paths, bimFileId);
        }
        
        public System.Threading.Tasks.Task PostNestedBimViewFoldersAsync(long companyId, long projectId, string[][] paths, long bimFileId) {
            return base.Channel.PostNestedBimViewFoldersAsync(companyId, projectId, paths, bimFileId);
        }
    }
}
#pragma warning restore 1591
