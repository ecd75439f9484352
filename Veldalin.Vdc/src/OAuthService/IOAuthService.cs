#pragma warning disable 1591

namespace Veldalin.Vdc.OAuthService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="OAuthService.IOAuthService", CallbackContract=typeof(Veldalin.Vdc.OAuthService.IOAuthServiceCallback))]
    public interface IOAuthService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/CheckTokenFileExists")]
        void CheckTokenFileExists();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/CheckTokenFileExists")]
        System.Threading.Tasks.Task CheckTokenFileExistsAsync();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/AutoTokenRefresh")]
        void AutoTokenRefresh();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/AutoTokenRefresh")]
        System.Threading.Tasks.Task AutoTokenRefreshAsync();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/ManualTokenRefresh")]
        void ManualTokenRefresh(string refreshToken);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/ManualTokenRefresh")]
        System.Threading.Tasks.Task ManualTokenRefreshAsync(string refreshToken);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/RequestAccessGrant")]
        void RequestAccessGrant(string code);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/RequestAccessGrant")]
        System.Threading.Tasks.Task RequestAccessGrantAsync(string code);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/Logout")]
        void Logout();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/Logout")]
        System.Threading.Tasks.Task LogoutAsync();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IOAuthServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/OnCheckTokenFileExists")]
        void OnCheckTokenFileExists(bool exists);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/OnAccess")]
        void OnAccess(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinOAuthToken token, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/OnRefresh")]
        void OnRefresh(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinOAuthToken token, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOAuthService/OnLogout")]
        void OnLogout(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinOAuthToken token, bool success);
    }
}

#pragma warning restore 1591
