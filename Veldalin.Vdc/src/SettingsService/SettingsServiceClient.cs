#pragma warning disable 1591

namespace Veldalin.Vdc.SettingsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SettingsService.ISettingsService", CallbackContract=typeof(Veldalin.Vdc.SettingsService.ISettingsServiceCallback))]
    public interface ISettingsService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISettingsService/WriteSettings")]
        void WriteSettings(Veldalin.Vdc.Utilities.Helpers.SettingsHelper settings);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISettingsService/WriteSettings")]
        System.Threading.Tasks.Task WriteSettingsAsync(Veldalin.Vdc.Utilities.Helpers.SettingsHelper settings);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ISettingsServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ISettingsService/OnWriteSettings")]
        void OnWriteSettings(Veldalin.Vdc.Utilities.Helpers.SettingsHelper settings, bool success);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SettingsServiceClient : System.ServiceModel.DuplexClientBase<ISettingsService>, ISettingsService {
        
        public SettingsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public SettingsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void WriteSettings(Veldalin.Vdc.Utilities.Helpers.SettingsHelper settings) {
            base.Channel.WriteSettings(settings);
        }
        
        public System.Threading.Tasks.Task WriteSettingsAsync(Veldalin.Vdc.Utilities.Helpers.SettingsHelper settings) {
            return base.Channel.WriteSettingsAsync(settings);
        }
    }
}

#pragma warning restore 1591
