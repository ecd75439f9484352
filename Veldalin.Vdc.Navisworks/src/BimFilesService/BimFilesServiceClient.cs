#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.BimFilesService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimFilesServiceClient : System.ServiceModel.DuplexClientBase<IBimFilesService>, IBimFilesService {
        public BimFilesServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public BimFilesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public BimFilesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimFilesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimFilesServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetGlobalBimFiles(System.Guid guid, string fileName) {
            base.Channel.GetGlobalBimFiles(guid, fileName);
        }
        
        public System.Threading.Tasks.Task GetGlobalBimFilesAsync(System.Guid guid, string fileName) {
            return base.Channel.GetGlobalBimFilesAsync(guid, fileName);
        }
        
        public void PostBimFile(long companyId, long projectId, System.Guid fileUuid, string fileName) {
            base.Channel.PostBimFile(companyId, projectId, fileUuid, fileName);
        }
        
        public System.Threading.Tasks.Task PostBimFileAsync(long companyId, long projectId, System.Guid fileUuid, string fileName) {
            return base.Channel.PostBimFileAsync(companyId, projectId, fileUuid, fileName);
        }
        
        public void DeleteBimFile(long companyId, long projectId, long bimFileId) {
            base.Channel.DeleteBimFile(companyId, projectId, bimFileId);
        }
        
        public System.Threading.Tasks.Task DeleteBimFileAsync(long companyId, long projectId, long bimFileId) {
            return base.Channel.DeleteBimFileAsync(companyId, projectId, bimFileId);
        }
    }
}
#pragma warning restore 1591
