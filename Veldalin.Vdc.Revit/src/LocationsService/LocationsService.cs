namespace Veldalin.Vdc.Revit.LocationsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LocationsService.ILocationsService", CallbackContract=typeof(ILocationsServiceCallback))]
    public interface ILocationsService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILocationsService/GetLocations")]
        void GetLocations(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILocationsService/GetLocations")]
        System.Threading.Tasks.Task GetLocationsAsync(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILocationsService/PostLocation")]
        void PostLocation(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinLocationPost location);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILocationsService/PostLocation")]
        System.Threading.Tasks.Task PostLocationAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinLocationPost location);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ILocationsServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILocationsService/OnGetLocations")]
        void OnGetLocations(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinLocation[] locations, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILocationsService/OnPostLocation")]
        void OnPostLocation(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinLocation location, bool success);
    }
}
