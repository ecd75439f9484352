namespace Veldalin.Vdc.Navisworks.UserService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class UserServiceClient : System.ServiceModel.DuplexClientBase<IUserService>, IUserService
	{
		public UserServiceClient(System.ServiceModel.InstanceContext callbackInstance) :
			base(callbackInstance)
		{
		}

		public UserServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) :
			base(callbackInstance, endpointConfigurationName)
		{
		}

		public UserServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			string remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public UserServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public UserServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, binding, remoteAddress)
		{
		}

		public void GetUser(System.Nullable<long> companyId)
		{
			base.Channel.GetUser(companyId);
		}

		public System.Threading.Tasks.Task GetUserAsync(System.Nullable<long> companyId)
		{
			return base.Channel.GetUserAsync(companyId);
		}
	}
}
