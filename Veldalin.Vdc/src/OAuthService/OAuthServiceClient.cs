namespace Veldalin.Vdc.OAuthService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class OAuthServiceClient : System.ServiceModel.DuplexClientBase<IOAuthService>, IOAuthService {
        
        public OAuthServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public OAuthServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public OAuthServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public OAuthServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public OAuthServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void CheckTokenFileExists() {
            base.Channel.CheckTokenFileExists();
        }
        
        public System.Threading.Tasks.Task CheckTokenFileExistsAsync() {
            return base.Channel.CheckTokenFileExistsAsync();
        }
        
        public void AutoTokenRefresh() {
            base.Channel.AutoTokenRefresh();
        }
        
        public System.Threading.Tasks.Task AutoTokenRefreshAsync() {
            return base.Channel.AutoTokenRefreshAsync();
        }
        
        public void ManualTokenRefresh(string refreshToken) {
            base.Channel.ManualTokenRefresh(refreshToken);
        }
        
        public System.Threading.Tasks.Task ManualTokenRefreshAsync(string refreshToken) {
            return base.Channel.ManualTokenRefreshAsync(refreshToken);
        }
        
        public void RequestAccessGrant(string code) {
            base.Channel.RequestAccessGrant(code);
        }
        
        public System.Threading.Tasks.Task RequestAccessGrantAsync(string code) {
            return base.Channel.RequestAccessGrantAsync(code);
        }
        
        public void Logout() {
            base.Channel.Logout();
        }
        
        public System.Threading.Tasks.Task LogoutAsync() {
            return base.Channel.LogoutAsync();
        }
    }
}
