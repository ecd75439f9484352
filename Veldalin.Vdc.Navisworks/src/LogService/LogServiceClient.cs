namespace Veldalin.Vdc.Navisworks.LogService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel.Channels;
    using Veldalin.Vdc.Utilities.Logging;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class LogServiceClient : ClientBase<ILogService>, ILogService {
        public LogServiceClient() {
        }

        public LogServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public LogServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public LogServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public LogServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public void Debug(LogHelper.Project project, string message) {
            base.Channel.Debug(project, message);
        }

        public System.Threading.Tasks.Task DebugAsync(LogHelper.Project project, string message) {
            return base.Channel.DebugAsync(project, message);
        }

        public void Verbose(LogHelper.Project project, string message) {
            base.Channel.Verbose(project, message);
        }

        public System.Threading.Tasks.Task VerboseAsync(LogHelper.Project project, string message) {
            return base.Channel.VerboseAsync(project, message);
        }

        public void Information(LogHelper.Project project, string message) {
            base.Channel.Information(project, message);
        }

        public System.Threading.Tasks.Task InformationAsync(LogHelper.Project project, string message) {
            return base.Channel.InformationAsync(project, message);
        }

        public void Error(LogHelper.Project project, string message) {
            base.Channel.Error(project, message);
        }

        public System.Threading.Tasks.Task ErrorAsync(LogHelper.Project project, string message) {
            return base.Channel.ErrorAsync(project, message);
        }
    }
}
