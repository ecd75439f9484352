#pragma warning disable 1591

namespace Veldalin.Vdc.Revit.BimModelRevisionGridlinesService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimModelRevisionGridlinesService.IBimModelRevisionGridlinesService", CallbackContract=typeof(IBimModelRevisionGridlinesServiceCallback))]
    public interface IBimModelRevisionGridlinesService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/GetBimModelRevisionGridlines")]
        void GetBimModelRevisionGridlines(long companyId, long projectId, long[] bimModelRevisionIds);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/GetBimModelRevisionGridlines")]
        System.Threading.Tasks.Task GetBimModelRevisionGridlinesAsync(long companyId, long projectId, long[] bimModelRevisionIds);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/PostBimModelRevisionGridline")]
        void PostBimModelRevisionGridline(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionGridlineAssociation bimModelRevisionGridlineAssociation);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/PostBimModelRevisionGridline")]
        System.Threading.Tasks.Task PostBimModelRevisionGridlineAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionGridlineAssociation bimModelRevisionGridlineAssociation);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/DeleteBimModelRevisionGridline")]
        void DeleteBimModelRevisionGridline(long companyId, long projectId, long bimModelRevisionGridlineId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/DeleteBimModelRevisionGridline")]
        System.Threading.Tasks.Task DeleteBimModelRevisionGridlineAsync(long companyId, long projectId, long bimModelRevisionGridlineId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimModelRevisionGridlinesServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/OnGetBimModelRevisionGridlines")]
        void OnGetBimModelRevisionGridlines(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionGridline[] bimModelRevisionGridlines, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/OnPostBimModelRevisionGridline")]
        void OnPostBimModelRevisionGridline(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionGridline bimModelRevisionGridline, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionGridlinesService/OnDeleteBimModelRevisionGridline")]
        void OnDeleteBimModelRevisionGridline(long bimModelRevisionGridlineId, bool success);
    }
}

#pragma warning restore 1591
