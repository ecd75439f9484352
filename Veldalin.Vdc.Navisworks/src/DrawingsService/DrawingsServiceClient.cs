namespace Veldalin.Vdc.Navisworks.DrawingsService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel.Channels;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class DrawingsServiceClient : DuplexClientBase<IDrawingsService>, IDrawingsService {

        public DrawingsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public DrawingsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public DrawingsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public DrawingsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public DrawingsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }

        public void GetDrawings(long companyId, long projectId, long drawingAreaId) {
            base.Channel.GetDrawings(companyId, projectId, drawingAreaId);
        }

        public System.Threading.Tasks.Task GetDrawingsAsync(long companyId, long projectId, long drawingAreaId) {
            return base.Channel.GetDrawingsAsync(companyId, projectId, drawingAreaId);
        }

        public void GetDrawingAreas(long companyId, long projectId) {
            base.Channel.GetDrawingAreas(companyId, projectId);
        }

        public System.Threading.Tasks.Task GetDrawingAreasAsync(long companyId, long projectId) {
            return base.Channel.GetDrawingAreasAsync(companyId, projectId);
        }
    }
}
