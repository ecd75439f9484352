#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.EventsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="EventsService.IEventsService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.EventsService.IEventsServiceCallback))]
    public interface IEventsService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IEventsService/Subscribe")]
        void Subscribe(long companyId, long projectId, string[] bimEvents, string[] coordinationIssueEvents);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IEventsService/Subscribe")]
        System.Threading.Tasks.Task SubscribeAsync(long companyId, long projectId, string[] bimEvents, string[] coordinationIssueEvents);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IEventsService/Unsubscribe")]
        void Unsubscribe();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IEventsService/Unsubscribe")]
        System.Threading.Tasks.Task UnsubscribeAsync();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IEventsService/GetEvents")]
        void GetEvents();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IEventsService/GetEvents")]
        System.Threading.Tasks.Task GetEventsAsync();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IEventsServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IEventsService/OnGetEvents")]
        void OnGetEvents(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinEvent[] events, bool success);
    }
}

#pragma warning restore 1591
