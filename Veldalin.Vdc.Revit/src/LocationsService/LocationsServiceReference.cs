#pragma warning disable 1591

namespace Veldalin.Vdc.Revit.LocationsService {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LocationsServiceClient : System.ServiceModel.DuplexClientBase<Veldalin.Vdc.Revit.LocationsService.ILocationsService>, Veldalin.Vdc.Revit.LocationsService.ILocationsService {
        
        public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetLocations(long companyId, long projectId) {
            base.Channel.GetLocations(companyId, projectId);
        }
        
        public System.Threading.Tasks.Task GetLocationsAsync(long companyId, long projectId) {
            return base.Channel.GetLocationsAsync(companyId, projectId);
        }
        
        public void PostLocation(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinLocationPost location) {
            base.Channel.PostLocation(companyId, projectId, location);
        }
        
        public System.Threading.Tasks.Task PostLocationAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinLocationPost location) {
            return base.Channel.PostLocationAsync(companyId, projectId, location);
        }
    }
}
namespace Veldalin.Vdc.Revit.LaunchDarklyService {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LaunchDarklyServiceClient : System.ServiceModel.ClientBase<Veldalin.Vdc.Revit.LaunchDarklyService.ILaunchDarklyService>, Veldalin.Vdc.Revit.LaunchDarklyService.ILaunchDarklyService {
        
        public LaunchDarklyServiceClient() {
        }
        
        public LaunchDarklyServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LaunchDarklyServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LaunchDarklyServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LaunchDarklyServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool GetValue(string flag, string login, string hostApp) {
            return base.Channel.GetValue(flag, login, hostApp);
        }
        
        public System.Threading.Tasks.Task<bool> GetValueAsync(string flag, string login, string hostApp) {
            return base.Channel.GetValueAsync(flag, login, hostApp);
        }
    }
}
namespace Veldalin.Vdc.Revit.CompanyService {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CompanyServiceClient : System.ServiceModel.DuplexClientBase<Veldalin.Vdc.Revit.CompanyService.ICompanyService>, Veldalin.Vdc.Revit.CompanyService.ICompanyService {
        
        public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetCompanies() {
            base.Channel.GetCompanies();
        }
        
        public System.Threading.Tasks.Task GetCompaniesAsync() {
            return base.Channel.GetCompaniesAsync();
        }
        
        public void GetCompany(long companyId) {
            base.Channel.GetCompany(companyId);
        }
        
        public System.Threading.Tasks.Task GetCompanyAsync(long companyId) {
            return base.Channel.GetCompanyAsync(companyId);
        }
        
        public void GetTrades(long companyId) {
            base.Channel.GetTrades(companyId);
        }
        
        public System.Threading.Tasks.Task GetTradesAsync(long companyId) {
            return base.Channel.GetTradesAsync(companyId);
        }
    }
}
namespace Veldalin.Vdc.Revit.BimModelsService {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimModelsServiceClient : System.ServiceModel.DuplexClientBase<Veldalin.Vdc.Revit.BimModelsService.IBimModelsService>, Veldalin.Vdc.Revit.BimModelsService.IBimModelsService {
        
        public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void DeleteBimModel(long companyId, long projectId, long bimModelId) {
            base.Channel.DeleteBimModel(companyId, projectId, bimModelId);
        }
        
        public System.Threading.Tasks.Task DeleteBimModelAsync(long companyId, long projectId, long bimModelId) {
            return base.Channel.DeleteBimModelAsync(companyId, projectId, bimModelId);
        }
        
        public Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel GetBimModel(long companyId, long projectId, long bimModelId) {
            return base.Channel.GetBimModel(companyId, projectId, bimModelId);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel> GetBimModelAsync(long companyId, long projectId, long bimModelId) {
            return base.Channel.GetBimModelAsync(companyId, projectId, bimModelId);
        }
        
        public void GetBimModels(long companyId, long projectId, long bimFileId) {
            base.Channel.GetBimModels(companyId, projectId, bimFileId);
        }
        
        public System.Threading.Tasks.Task GetBimModelsAsync(long companyId, long projectId, long bimFileId) {
            return base.Channel.GetBimModelsAsync(companyId, projectId, bimFileId);
        }
        
        public void GetProjectBimModels(long companyId, long projectId) {
            base.Channel.GetProjectBimModels(companyId, projectId);
        }
        
        public System.Threading.Tasks.Task GetProjectBimModelsAsync(long companyId, long projectId) {
            return base.Channel.GetProjectBimModelsAsync(companyId, projectId);
        }
        
        public void PostBimModel(long companyId, long projectId, string title) {
            base.Channel.PostBimModel(companyId, projectId, title);
        }
        
        public System.Threading.Tasks.Task PostBimModelAsync(long companyId, long projectId, string title) {
            return base.Channel.PostBimModelAsync(companyId, projectId, title);
        }
        
        public void PatchBimModelRevision(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision) {
            base.Channel.PatchBimModelRevision(companyId, projectId, bimModelRevision);
        }
        
        public System.Threading.Tasks.Task PatchBimModelRevisionAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision) {
            return base.Channel.PatchBimModelRevisionAsync(companyId, projectId, bimModelRevision);
        }
        
        public void PostBimModelRevision(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision) {
            base.Channel.PostBimModelRevision(companyId, projectId, bimModelRevision);
        }
        
        public System.Threading.Tasks.Task PostBimModelRevisionAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision) {
            return base.Channel.PostBimModelRevisionAsync(companyId, projectId, bimModelRevision);
        }
        
        public void PostBimGeometryFileBundle(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGeometryFileBundle bimModelFileBundle) {
            base.Channel.PostBimGeometryFileBundle(companyId, projectId, bimModelFileBundle);
        }
        
        public System.Threading.Tasks.Task PostBimGeometryFileBundleAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGeometryFileBundle bimModelFileBundle) {
            return base.Channel.PostBimGeometryFileBundleAsync(companyId, projectId, bimModelFileBundle);
        }
    }
}
namespace Veldalin.Vdc.Revit.BimModelRevisionGridlinesService {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimModelRevisionGridlinesServiceClient : System.ServiceModel.DuplexClientBase<Veldalin.Vdc.Revit.BimModelRevisionGridlinesService.IBimModelRevisionGridlinesService>, Veldalin.Vdc.Revit.BimModelRevisionGridlinesService.IBimModelRevisionGridlinesService {
        
        public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void GetBimModelRevisionGridlines(long companyId, long projectId, long[] bimModelRevisionIds) {
            base.Channel.GetBimModelRevisionGridlines(companyId, projectId, bimModelRevisionIds);
        }
        
        public System.Threading.Tasks.Task GetBimModelRevisionGridlinesAsync(long companyId, long projectId, long[] bimModelRevisionIds) {
            return base.Channel.GetBimModelRevisionGridlinesAsync(companyId, projectId, bimModelRevisionIds);
        }
        
        public void PostBimModelRevisionGridline(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionGridlineAssociation bimModelRevisionGridlineAssociation) {
            base.Channel.PostBimModelRevisionGridline(companyId, projectId, bimModelRevisionGridlineAssociation);
        }
        
        public System.Threading.Tasks.Task PostBimModelRevisionGridlineAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionGridlineAssociation bimModelRevisionGridlineAssociation) {
            return base.Channel.PostBimModelRevisionGridlineAsync(companyId, projectId, bimModelRevisionGridlineAssociation);
        }
        
        public void DeleteBimModelRevisionGridline(long companyId, long projectId, long bimModelRevisionGridlineId) {
            base.Channel.DeleteBimModelRevisionGridline(companyId, projectId, bimModelRevisionGridlineId);
        }
        
        public System.Threading.Tasks.Task DeleteBimModelRevisionGridlineAsync(long companyId, long projectId, long bimModelRevisionGridlineId) {
            return base.Channel.DeleteBimModelRevisionGridlineAsync(companyId, projectId, bimModelRevisionGridlineId);
        }
    }
}
namespace Veldalin.Vdc.Revit.BimGridlinesService {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimGridlinesServiceClient : System.ServiceModel.DuplexClientBase<Veldalin.Vdc.Revit.BimGridlinesService.IBimGridlinesService>, Veldalin.Vdc.Revit.BimGridlinesService.IBimGridlinesService {
        
        public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void PostBimGridline(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGridline bimGridline) {
            base.Channel.PostBimGridline(companyId, projectId, bimGridline);
        }
        
        public System.Threading.Tasks.Task PostBimGridlineAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGridline bimGridline) {
            return base.Channel.PostBimGridlineAsync(companyId, projectId, bimGridline);
        }
    }
}
namespace Veldalin.Vdc.Revit.AnalyticsService {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AnalyticsServiceClient : System.ServiceModel.ClientBase<Veldalin.Vdc.Revit.AnalyticsService.IAnalyticsService>, Veldalin.Vdc.Revit.AnalyticsService.IAnalyticsService {
        
        public AnalyticsServiceClient() {
        }
        
        public AnalyticsServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AnalyticsServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AnalyticsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AnalyticsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool TrackEvent(System.Nullable<long> companyId, string key, System.Collections.Generic.Dictionary<string, object> properties) {
            return base.Channel.TrackEvent(companyId, key, properties);
        }
        
        public System.Threading.Tasks.Task<bool> TrackEventAsync(System.Nullable<long> companyId, string key, System.Collections.Generic.Dictionary<string, object> properties) {
            return base.Channel.TrackEventAsync(companyId, key, properties);
        }
    }
}

#pragma warning restore 1591
