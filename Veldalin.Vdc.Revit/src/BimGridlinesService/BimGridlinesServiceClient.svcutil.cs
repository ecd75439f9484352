namespace Veldalin.Vdc.Revit.BimGridlinesService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class BimGridlinesServiceClient : System.ServiceModel.DuplexClientBase<IBimGridlinesService>,
		IBimGridlinesService
	{
		public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance) :
			base(callbackInstance)
		{
		}

		public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			string endpointConfigurationName) :
				base(callbackInstance, endpointConfigurationName)
		{
		}

		public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			string remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public BimGridlinesServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, binding, remoteAddress)
		{
		}

		public void PostBimGridline(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGridline bimGridline)
		{
			base.Channel.PostBimGridline(companyId, projectId, bimGridline);
		}

		public System.Threading.Tasks.Task PostBimGridlineAsync(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGridline bimGridline)
		{
			return base.Channel.PostBimGridlineAsync(companyId, projectId, bimGridline);
		}
	}
}
