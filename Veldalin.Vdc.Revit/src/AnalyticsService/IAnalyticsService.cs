namespace Veldalin.Vdc.Revit.AnalyticsService {
    using System;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AnalyticsService.IAnalyticsService")]
    public interface IAnalyticsService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnalyticsService/TrackEvent", ReplyAction="http://tempuri.org/IAnalyticsService/TrackEventResponse")]
        bool TrackEvent(System.Nullable<long> companyId, string key, System.Collections.Generic.Dictionary<string, object> properties);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnalyticsService/TrackEvent", ReplyAction="http://tempuri.org/IAnalyticsService/TrackEventResponse")]
        System.Threading.Tasks.Task<bool> TrackEventAsync(System.Nullable<long> companyId, string key, System.Collections.Generic.Dictionary<string, object> properties);
    }
}
