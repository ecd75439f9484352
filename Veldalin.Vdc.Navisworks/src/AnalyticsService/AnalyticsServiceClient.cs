/*
 * Sends analytics events to a remote service over WCF: each call on the client is forwarded
 * unchanged to the channel that ClientBase builds, either from the endpoint configuration or from
 * the binding and address given to a constructor. The client keeps no state of its own besides
 * that channel.
 */
namespace Veldalin.Vdc.Navisworks.AnalyticsService
{


    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AnalyticsServiceClient : System.ServiceModel.ClientBase<Veldalin.Vdc.Navisworks.AnalyticsService.IAnalyticsService>, Veldalin.Vdc.Navisworks.AnalyticsService.IAnalyticsService
    {
        
        /// <summary>
        /// Reads the one endpoint configured for the AnalyticsService.IAnalyticsService contract
        /// from the application config, and WCF throws when the client is built if there is no such
        /// endpoint or more than one.
        /// </summary>
        public AnalyticsServiceClient()
        {
        }
        
        public AnalyticsServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public AnalyticsServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public AnalyticsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        /// <summary>
        /// Needs no config file, because the binding and address are used exactly as given.
        /// </summary>
        public AnalyticsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public bool TrackEvent(long? companyId, string key, System.Collections.Generic.Dictionary<string, object> properties)
        {
            return base.Channel.TrackEvent(companyId, key, properties);
        }
        
        public System.Threading.Tasks.Task<bool> TrackEventAsync(long? companyId, string key, System.Collections.Generic.Dictionary<string, object> properties)
        {
            return base.Channel.TrackEventAsync(companyId, key, properties);
        }
    }
}
