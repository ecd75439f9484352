#pragma warning disable 1591

namespace Veldalin.Vdc.SessionsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SessionsService.ISessionsService", CallbackContract=typeof(Veldalin.Vdc.SessionsService.ISessionsServiceCallback))]
    public interface ISessionsService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISessionsService/WriteSessions")]
        void WriteSessions(Veldalin.Vdc.Utilities.Helpers.SessionsHelper sessions);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISessionsService/WriteSessions")]
        System.Threading.Tasks.Task WriteSessionsAsync(Veldalin.Vdc.Utilities.Helpers.SessionsHelper sessions);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ISessionsServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISessionsService/OnWriteSessions")]
        void OnWriteSessions(Veldalin.Vdc.Utilities.Helpers.SessionsHelper sessions, bool success);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SessionsServiceClient : System.ServiceModel.DuplexClientBase<ISessionsService>, ISessionsService {
        
        public SessionsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public SessionsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void WriteSessions(Veldalin.Vdc.Utilities.Helpers.SessionsHelper sessions) {
            base.Channel.WriteSessions(sessions);
        }
        
        public System.Threading.Tasks.Task WriteSessionsAsync(Veldalin.Vdc.Utilities.Helpers.SessionsHelper sessions) {
            return base.Channel.WriteSessionsAsync(sessions);
        }
    }
}

#pragma warning restore 1591
