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

		public Veldalin.Vdc.Utilities.Result<bool> GetFlagValue(string flagName)
		{
			return base.Channel.GetFlagValue(flagName);
		}

		public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<bool>> GetFlagValueAsync(string flagName)
		{
			return base.Channel.GetFlagValueAsync(flagName);
		}
	}
}
