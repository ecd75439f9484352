#pragma warning disable 1591

namespace Veldalin.Vdc.Revit.PermissionsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PermissionsService.IPermissionsService")]
    public interface IPermissionsService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPermissionsService/GetPermissions", ReplyAction="http://tempuri.org/IPermissionsService/GetPermissionsResponse")]
        Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.PermissionManifest> GetPermissions(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPermissionsService/GetPermissions", ReplyAction="http://tempuri.org/IPermissionsService/GetPermissionsResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.PermissionManifest>> GetPermissionsAsync(long companyId, long projectId);
    }
}

#pragma warning restore 1591
