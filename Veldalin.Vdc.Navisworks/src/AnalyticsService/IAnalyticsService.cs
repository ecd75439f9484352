/*
 * Declares a single request-reply analytics operation in a blocking form and a Task-based form.
 * Both forms share one Action, so WCF treats them as one operation on the wire and the service
 * needs only one implementation.
 */
namespace Veldalin.Vdc.Navisworks.AnalyticsService
{


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="AnalyticsService.IAnalyticsService")]
    public interface IAnalyticsService
    {
        
        /// <summary>
        /// Each value in properties must be a type the serializer knows, or the call fails when the
        /// message is written.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnalyticsService/TrackEvent", ReplyAction="http://tempuri.org/IAnalyticsService/TrackEventResponse")]
        bool TrackEvent(long? companyId, string key, System.Collections.Generic.Dictionary<string, object> properties);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnalyticsService/TrackEvent", ReplyAction="http://tempuri.org/IAnalyticsService/TrackEventResponse")]
        System.Threading.Tasks.Task<bool> TrackEventAsync(long? companyId, string key, System.Collections.Generic.Dictionary<string, object> properties);
    }
}
