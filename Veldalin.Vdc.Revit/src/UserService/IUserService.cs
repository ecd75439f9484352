#pragma warning disable 1591

namespace Veldalin.Vdc.Revit.UserService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="UserService.IUserService", CallbackContract=typeof(IUserServiceCallback))]
    public interface IUserService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IUserService/GetUser")]
        void GetUser(System.Nullable<long> companyId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IUserService/GetUser")]
        System.Threading.Tasks.Task GetUserAsync(System.Nullable<long> companyId);
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IUserServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IUserService/OnGetUser")]
        void OnGetUser(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinUser user, bool success);
        
    }
}

#pragma warning restore 1591
