using System.Collections.Generic;
using System.Threading.Tasks;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.ObservationService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ObservationServiceClient : System.ServiceModel.ClientBase<IObservationService>, IObservationService {
        
        public ObservationServiceClient() {
        }
        
        public ObservationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ObservationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ObservationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ObservationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Result<List<VeldalinObservationAssignee>> GetObservationAssignees(long companyId, long projectId) {
            return base.Channel.GetObservationAssignees(companyId, projectId);
        }
        
        public Task<Result<List<VeldalinObservationAssignee>>> GetObservationAssigneesAsync(long companyId, long projectId) {
            return base.Channel.GetObservationAssigneesAsync(companyId, projectId);
        }
        
        public Result<List<VeldalinObservationType>> GetObservationTypes(long companyId, long projectId) {
            return base.Channel.GetObservationTypes(companyId, projectId);
        }
        
        public Task<Result<List<VeldalinObservationType>>> GetObservationTypesAsync(long companyId, long projectId) {
            return base.Channel.GetObservationTypesAsync(companyId, projectId);
        }
        
        public Result<VeldalinObservation> PostObservation(long companyId, long projectId, VeldalinObservation observation) {
            return base.Channel.PostObservation(companyId, projectId, observation);
        }
        
        public Task<Result<VeldalinObservation>> PostObservationAsync(long companyId, long projectId, VeldalinObservation observation) {
            return base.Channel.PostObservationAsync(companyId, projectId, observation);
        }
    }
}
