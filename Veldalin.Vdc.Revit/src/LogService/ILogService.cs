#pragma warning disable 1591

namespace Veldalin.Vdc.Revit.LogService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LogService.ILogService")]
    public interface ILogService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILogService/Debug")]
        void Debug(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILogService/Debug")]
        System.Threading.Tasks.Task DebugAsync(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILogService/Verbose")]
        void Verbose(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILogService/Verbose")]
        System.Threading.Tasks.Task VerboseAsync(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILogService/Information")]
        void Information(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILogService/Information")]
        System.Threading.Tasks.Task InformationAsync(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILogService/Error")]
        void Error(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILogService/Error")]
        System.Threading.Tasks.Task ErrorAsync(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message);
        
    }
}

#pragma warning restore 1591
