#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.BimViewpointsService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimViewpointsServiceClient : System.ServiceModel.DuplexClientBase<IBimViewpointsService>, IBimViewpointsService {
        public BimViewpointsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public BimViewpointsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public BimViewpointsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimViewpointsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public BimViewpointsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetBimModelRevisionViewpoints(long companyId, long projectId, long bimModelRevisionId) {
            base.Channel.GetBimModelRevisionViewpoints(companyId, projectId, bimModelRevisionId);
        }
        
        public System.Threading.Tasks.Task GetBimModelRevisionViewpointsAsync(long companyId, long projectId, long bimModelRevisionId) {
            return base.Channel.GetBimModelRevisionViewpointsAsync(companyId, projectId, bimModelRevisionId);
        }
        
        public void PostBimViewpoint(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint bimViewpoint) {
            base.Channel.PostBimViewpoint(companyId, projectId, bimViewpoint);
        }
        
        public System.Threading.Tasks.Task PostBimViewpointAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint bimViewpoint) {
            return base.Channel.PostBimViewpointAsync(companyId, projectId, bimViewpoint);
        }
        
        public void PostBimViewpoints(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint[] bimViewpoint) {
            base.Channel.PostBimViewpoints(companyId, projectId, bimViewpoint);
        }
        
        public System.Threading.Tasks.Task PostBimViewpointsAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint[] bimViewpoint) {
            return base.Channel.PostBimViewpointsAsync(companyId, projectId, bimViewpoint);
        }
        
        public void PostBimViewpointAssociation(long companyId, long projectId, long bimViewpointId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem) {
            base.Channel.PostBimViewpointAssociation(companyId, projectId, bimViewpointId, veldalinItem);
        }
        
        public System.Threading.Tasks.Task PostBimViewpointAssociationAsync(long companyId, long projectId, long bimViewpointId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem) {
            return base.Channel.PostBimViewpointAssociationAsync(companyId, projectId, bimViewpointId, veldalinItem);
        }
        
        public void PostBimModelRevisionViewpointsAssociation(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionViewpointAssociation[] bimModelRevisionViewpointAssociations) {
            base.Channel.PostBimModelRevisionViewpointsAssociation(companyId, projectId, bimModelRevisionViewpointAssociations);
        }
        
        public System.Threading.Tasks.Task PostBimModelRevisionViewpointsAssociationAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionViewpointAssociation[] bimModelRevisionViewpointAssociations) {
            return base.Channel.PostBimModelRevisionViewpointsAssociationAsync(companyId, projectId, bimModelRevisionViewpointAssociations);
        }
        
        public void DeleteBimViewpointAssociation(long companyId, long projectId, long bimViewpointId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem) {
            base.Channel.DeleteBimViewpointAssociation(companyId, projectId, bimViewpointId, veldalinItem);
        }
        
        public System.Threading.Tasks.Task DeleteBimViewpointAssociationAsync(long companyId, long projectId, long bimViewpointId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem) {
            return base.Channel.DeleteBimViewpointAssociationAsync(companyId, projectId, bimViewpointId, veldalinItem);
        }
    }
}
#pragma warning restore 1591
