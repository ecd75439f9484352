namespace Veldalin.Vdc.Revit.BimGridlinesService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimGridlinesService.IBimGridlinesService", CallbackContract=typeof(IBimGridlinesServiceCallback))]
    public interface IBimGridlinesService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimGridlinesService/PostBimGridline")]
        void PostBimGridline(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGridline bimGridline);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimGridlinesService/PostBimGridline")]
        System.Threading.Tasks.Task PostBimGridlineAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGridline bimGridline);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimGridlinesServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimGridlinesService/OnPostBimGridline")]
        void OnPostBimGridline(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGridline bimGridline, bool success);
    }

}
