namespace Veldalin.Vdc.Navisworks.ConfigurableFieldSetsService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ConfigurableFieldSetsService.IConfigurableFieldSetsService")]
    public interface IConfigurableFieldSetsService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IConfigurableFieldSetsService/GetConfigurableFieldSets", ReplyAction="http://tempuri.org/IConfigurableFieldSetsService/GetConfigurableFieldSetsResponse")]
        Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.ConfigurableFieldSet>> GetConfigurableFieldSets(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IConfigurableFieldSetsService/GetConfigurableFieldSets", ReplyAction="http://tempuri.org/IConfigurableFieldSetsService/GetConfigurableFieldSetsResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.ConfigurableFieldSet>>> GetConfigurableFieldSetsAsync(long companyId, long projectId);
    }
}
