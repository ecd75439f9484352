namespace Veldalin.Vdc.Navisworks.ConfigurableFieldSetsService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Veldalin.Vdc.Utilities.VeldalinApiObjects;
    using Veldalin.Vdc.Utilities;
    using System.Diagnostics;
    using System.ServiceModel.Channels;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class ConfigurableFieldSetsServiceClient : ClientBase<IConfigurableFieldSetsService>, IConfigurableFieldSetsService {
        public ConfigurableFieldSetsServiceClient() {
        }

        public ConfigurableFieldSetsServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public ConfigurableFieldSetsServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public ConfigurableFieldSetsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public ConfigurableFieldSetsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public Result<List<ConfigurableFieldSet>> GetConfigurableFieldSets(long companyId, long projectId) {
            return base.Channel.GetConfigurableFieldSets(companyId, projectId);
        }

        public Task<Result<List<ConfigurableFieldSet>>> GetConfigurableFieldSetsAsync(long companyId, long projectId) {
            return base.Channel.GetConfigurableFieldSetsAsync(companyId, projectId);
        }
    }
}
