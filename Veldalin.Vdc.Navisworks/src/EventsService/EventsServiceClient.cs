namespace Veldalin.Vdc.Navisworks.EventsService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel.Channels;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class EventsServiceClient : DuplexClientBase<IEventsService>, IEventsService {

        public EventsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public EventsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public EventsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public EventsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public EventsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }

        public void Subscribe(long companyId, long projectId, string[] bimEvents, string[] coordinationIssueEvents) {
            base.Channel.Subscribe(companyId, projectId, bimEvents, coordinationIssueEvents);
        }

        public System.Threading.Tasks.Task SubscribeAsync(long companyId, long projectId, string[] bimEvents, string[] coordinationIssueEvents) {
            return base.Channel.SubscribeAsync(companyId, projectId, bimEvents, coordinationIssueEvents);
        }

        public void Unsubscribe() {
            base.Channel.Unsubscribe();
        }

        public System.Threading.Tasks.Task UnsubscribeAsync() {
            return base.Channel.UnsubscribeAsync();
        }

        public void GetEvents() {
            base.Channel.GetEvents();
        }

        public System.Threading.Tasks.Task GetEventsAsync() {
            return base.Channel.GetEventsAsync();
        }
    }
}
