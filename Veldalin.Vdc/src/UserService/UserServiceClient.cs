#pragma warning disable 1591

namespace Veldalin.Vdc.UserService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="UserService.IUserService", CallbackContract=typeof(Veldalin.Vdc.UserService.IUserServiceCallback))]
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class UserServiceClient : System.ServiceModel.DuplexClientBase<IUserService>, IUserService {
        
        public UserServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public UserServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetUser(System.Nullable<long> companyId) {
            base.Channel.GetUser(companyId);
        }
        
        public System.Threading.Tasks.Task GetUserAsync(System.Nullable<long> companyId) {
            return base.Channel.GetUserAsync(companyId);
        }
    }
}

#pragma warning restore 1591
