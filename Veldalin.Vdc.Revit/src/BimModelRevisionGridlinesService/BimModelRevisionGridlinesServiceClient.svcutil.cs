namespace Veldalin.Vdc.Revit.BimModelRevisionGridlinesService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class BimModelRevisionGridlinesServiceClient : System.ServiceModel.DuplexClientBase<IBimModelRevisionGridlinesService>,
		IBimModelRevisionGridlinesService
	{
		public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance) :
			base(callbackInstance)
		{
		}

		public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			string endpointConfigurationName) :
				base(callbackInstance, endpointConfigurationName)
		{
		}

		public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			string endpointConfigurationName, string remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public BimModelRevisionGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, binding, remoteAddress)
		{
		}

		public void PostBimModelRevisionGridline(string bimModelRevisionGridlineData)
		{
			base.Channel.PostBimModelRevisionGridline(bimModelRevisionGridlineData);
		}

		public System.Threading.Tasks.Task PostBimModelRevisionGridlineAsync(string bimModelRevisionGridlineData)
		{
			return base.Channel.PostBimModelRevisionGridlineAsync(bimModelRevisionGridlineData);
		}
	}
}
