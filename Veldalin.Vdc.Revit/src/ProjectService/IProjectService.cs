#pragma warning disable 1591

namespace Veldalin.Vdc.Revit.ProjectService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProjectService.IProjectService", CallbackContract=typeof(IProjectServiceCallback))]
    public interface IProjectService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/GetProjects")]
        void GetProjects(long companyId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/GetProjects")]
        System.Threading.Tasks.Task GetProjectsAsync(long companyId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/GetProject")]
        void GetProject(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/GetProject")]
        System.Threading.Tasks.Task GetProjectAsync(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/GetProjectConfiguration")]
        void GetProjectConfiguration(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/GetProjectConfiguration")]
        System.Threading.Tasks.Task GetProjectConfigurationAsync(long companyId, long projectId);
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IProjectServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/OnGetProjects")]
        void OnGetProjects(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinProject[] projects, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/OnGetProject")]
        void OnGetProject(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinProject project, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IProjectService/OnGetProjectConfiguration")]
        void OnGetProjectConfiguration(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinProjectConfiguration config, bool success);
        
    }
}

#pragma warning restore 1591
