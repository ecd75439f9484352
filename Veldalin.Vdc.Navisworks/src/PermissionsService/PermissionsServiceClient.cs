namespace Veldalin.Vdc.Navisworks.PermissionsService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class PermissionsServiceClient : System.ServiceModel.ClientBase<IPermissionsService>, IPermissionsService
	{
		public PermissionsServiceClient()
		{
		}

		public PermissionsServiceClient(string endpointConfigurationName) :
			base(endpointConfigurationName)
		{
		}

		public PermissionsServiceClient(string endpointConfigurationName, string remoteAddress) :
			base(endpointConfigurationName, remoteAddress)
		{
		}

		public PermissionsServiceClient(string endpointConfigurationName,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(endpointConfigurationName, remoteAddress)
		{
		}

		public PermissionsServiceClient(System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(binding, remoteAddress)
		{
		}

		public Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.PermissionManifest> GetPermissions(
			long companyId, long projectId)
		{
			return base.Channel.GetPermissions(companyId, projectId);
		}

		public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<
			Veldalin.Vdc.Utilities.VeldalinApiObjects.PermissionManifest>> GetPermissionsAsync(long companyId, long projectId)
		{
			return base.Channel.GetPermissionsAsync(companyId, projectId);
		}
	}
}
