namespace Veldalin.Vdc.Revit.LocationsService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class LocationsServiceClient : System.ServiceModel.DuplexClientBase<ILocationsService>, ILocationsService
	{
		public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance) :
			base(callbackInstance)
		{
		}

		public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) :
			base(callbackInstance, endpointConfigurationName)
		{
		}

		public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			string remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public LocationsServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, binding, remoteAddress)
		{
		}

		public void GetLocations(long companyId, long projectId)
		{
			base.Channel.GetLocations(companyId, projectId);
		}

		public System.Threading.Tasks.Task GetLocationsAsync(long companyId, long projectId)
		{
			return base.Channel.GetLocationsAsync(companyId, projectId);
		}

		public void PostLocation(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinLocationPost location)
		{
			base.Channel.PostLocation(companyId, projectId, location);
		}

		public System.Threading.Tasks.Task PostLocationAsync(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinLocationPost location)
		{
			return base.Channel.PostLocationAsync(companyId, projectId, location);
		}
	}
}
