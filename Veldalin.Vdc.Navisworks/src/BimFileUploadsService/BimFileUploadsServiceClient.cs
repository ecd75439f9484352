#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.BimFileUploadsService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimFileUploadsServiceClient : System.ServiceModel.ClientBase<IBimFileUploadsService>, IBimFileUploadsService {
        public BimFileUploadsServiceClient() {
        }
        
        public BimFileUploadsServiceClient(string endpointConfigurationName) : 
        base(endpointConfigurationName) {
        }
        
        public BimFileUploadsServiceClient(string endpointConfigurationName, string remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
        }
        
        public BimFileUploadsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
        }

        public BimFileUploadsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(binding, remoteAddress) {
        }
        
        public Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload> GetBimFileUpload(long companyId, long projectId, long bimFileUploadId) {
            return base.Channel.GetBimFileUpload(companyId, projectId, bimFileUploadId);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload>> GetBimFileUploadAsync(long companyId, long projectId, long bimFileUploadId) {
            return base.Channel.GetBimFileUploadAsync(companyId, projectId, bimFileUploadId);
        }
        
        public Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload>> GetBimFileUploads(long companyId, long projectId) {
            return base.Channel.GetBimFileUploads(companyId, projectId);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload>>> GetBimFileUploadsAsync(long companyId, long projectId) {
            return base.Channel.GetBimFileUploadsAsync(companyId, projectId);
        }
        
        public Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload> PostBimFileUpload(long companyId, long projectId, long bimFileId, string uploadUuid) {
            return base.Channel.PostBimFileUpload(companyId, projectId, bimFileId, uploadUuid);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload>> PostBimFileUploadAsync(long companyId, long projectId, long bimFileId, string uploadUuid) {
            return base.Channel.PostBimFileUploadAsync(companyId, projectId, bimFileId, uploadUuid);
        }
    }
}
#pragma warning restore 1591
