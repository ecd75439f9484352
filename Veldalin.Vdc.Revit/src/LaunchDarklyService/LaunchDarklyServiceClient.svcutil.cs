namespace Veldalin.Vdc.Revit.LaunchDarklyService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class LaunchDarklyServiceClient : System.ServiceModel.ClientBase<ILaunchDarklyService>,
		ILaunchDarklyService
	{
		public LaunchDarklyServiceClient()
		{
		}

		public LaunchDarklyServiceClient(string endpointConfigurationName) :
			base(endpointConfigurationName)
		{
		}

		public LaunchDarklyServiceClient(string endpointConfigurationName, string remoteAddress) :
			base(endpointConfigurationName, remoteAddress)
		{
		}

		public LaunchDarklyServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
			base(endpointConfigurationName, remoteAddress)
		{
		}

		public LaunchDarklyServiceClient(System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(binding, remoteAddress)
		{
		}

		public bool GetValue(string flag, string login, string hostApp)
		{
			return base.Channel.GetValue(flag, login, hostApp);
		}

		public System.Threading.Tasks.Task<bool> GetValueAsync(string flag, string login, string hostApp)
		{
			return base.Channel.GetValueAsync(flag, login, hostApp);
		}
	}
}
