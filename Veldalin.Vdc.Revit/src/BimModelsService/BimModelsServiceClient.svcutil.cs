namespace Veldalin.Vdc.Revit.BimModelsService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class BimModelsServiceClient : System.ServiceModel.DuplexClientBase<IBimModelsServiceCallback>,
		IBimModelsServiceCallback
	{
		public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance) :
			base(callbackInstance)
		{
		}

		public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) :
			base(callbackInstance, endpointConfigurationName)
		{
		}

		public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			string remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public BimModelsServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, binding, remoteAddress)
		{
		}

		public void OnGetBimModels(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel[] models, bool success)
		{
			base.Channel.OnGetBimModels(models, success);
		}

		public System.Threading.Tasks.Task OnGetBimModelsAsync(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel[] models,
			bool success)
		{
			return base.Channel.OnGetBimModelsAsync(models, success);
		}
	}
}
