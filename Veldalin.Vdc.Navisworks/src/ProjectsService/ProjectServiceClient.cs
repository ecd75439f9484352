namespace Veldalin.Vdc.Navisworks.ProjectsService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ProjectServiceClient : System.ServiceModel.DuplexClientBase<IProjectService>, IProjectService {
        
        public ProjectServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public ProjectServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public ProjectServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ProjectServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ProjectServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetProjects(long companyId) {
            base.Channel.GetProjects(companyId);
        }
        
        public System.Threading.Tasks.Task GetProjectsAsync(long companyId) {
            return base.Channel.GetProjectsAsync(companyId);
        }
        
        public void GetProject(long companyId, long projectId) {
            base.Channel.GetProject(companyId, projectId);
        }
        
        public System.Threading.Tasks.Task GetProjectAsync(long companyId, long projectId) {
            return base.Channel.GetProjectAsync(companyId, projectId);
        }
        
        public void GetProjectConfiguration(long companyId, long projectId) {
            base.Channel.GetProjectConfiguration(companyId, projectId);
        }
        
        public System.Threading.Tasks.Task GetProjectConfigurationAsync(long companyId, long projectId) {
            return base.Channel.GetProjectConfigurationAsync(companyId, projectId);
        }
    }
}
