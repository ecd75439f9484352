namespace Veldalin.Vdc.Navisworks.LaunchDarklyService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel.Channels;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class LaunchDarklyServiceClient : ClientBase<ILaunchDarklyService>, ILaunchDarklyService {
        public LaunchDarklyServiceClient() {
        }

        public LaunchDarklyServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public LaunchDarklyServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public LaunchDarklyServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public LaunchDarklyServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public bool GetValue(string flag, string login, string hostApp) {
            return base.Channel.GetValue(flag, login, hostApp);
        }
        
        public System.Threading.Tasks.Task<bool> GetValueAsync(string flag, string login, string hostApp) {
            return base.Channel.GetValueAsync(flag, login, hostApp);
        }
    }
}
