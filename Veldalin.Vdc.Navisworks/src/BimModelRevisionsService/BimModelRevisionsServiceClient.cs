#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.BimModelRevisionsService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimModelRevisionsServiceClient : System.ServiceModel.ClientBase<IBimModelRevisionsService>, IBimModelRevisionsService {
        public BimModelRevisionsServiceClient() {
        }
        
        public BimModelRevisionsServiceClient(string endpointConfigurationName) : 
        base(endpointConfigurationName) {
        }
        
        public BimModelRevisionsServiceClient(string endpointConfigurationName, string remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
        }
        
        public BimModelRevisionsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
        }

        public BimModelRevisionsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(binding, remoteAddress) {
        }
        
        public Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>> GetBimModelRevisionsByFileId(long companyId, long projectId, long bimFileId) {
            return base.Channel.GetBimModelRevisionsByFileId(companyId, projectId, bimFileId);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>>> GetBimModelRevisionsByFileIdAsync(long companyId, long projectId, long bimFileId) {
            return base.Channel.GetBimModelRevisionsByFileIdAsync(companyId, projectId, bimFileId);
        }
        
        public Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>> GetBimModelRevisions(long companyId, long projectId, System.Collections.Generic.List<long> bimModelRevisionIds) {
            return base.Channel.GetBimModelRevisions(companyId, projectId, bimModelRevisionIds);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>>> GetBimModelRevisionsAsync(long companyId, long projectId, System.Collections.Generic.List<long> bimModelRevisionIds) {
            return base.Channel.GetBimModelRevisionsAsync(companyId, projectId, bimModelRevisionIds);
        }
        
        public Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision> PostBimModelRevision(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision) {
            return base.Channel.PostBimModelRevision(companyId, projectId, bimModelRevision);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>> PostBimModelRevisionAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision) {
            return base.Channel.PostBimModelRevisionAsync(companyId, projectId, bimModelRevision);
        }
    }
}
#pragma warning restore 1591
