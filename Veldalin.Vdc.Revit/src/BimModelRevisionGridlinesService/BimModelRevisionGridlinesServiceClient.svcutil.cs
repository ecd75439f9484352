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

		public void GetBimModelRevisionGridlines(long companyId, long projectId, long[] bimModelRevisionIds)
		{
			base.Channel.GetBimModelRevisionGridlines(companyId, projectId, bimModelRevisionIds);
		}

		public System.Threading.Tasks.Task GetBimModelRevisionGridlinesAsync(long companyId, long projectId,
			long[] bimModelRevisionIds)
		{
			return base.Channel.GetBimModelRevisionGridlinesAsync(companyId, projectId, bimModelRevisionIds);
		}

		public void PostBimModelRevisionGridline(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionGridlineAssociation bimModelRevisionGridlineAssociation)
		{
			base.Channel.PostBimModelRevisionGridline(companyId, projectId, bimModelRevisionGridlineAssociation);
		}

		public System.Threading.Tasks.Task PostBimModelRevisionGridlineAsync(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionGridlineAssociation bimModelRevisionGridlineAssociation)
		{
			return base.Channel.PostBimModelRevisionGridlineAsync(companyId, projectId, bimModelRevisionGridlineAssociation);
		}

		public void DeleteBimModelRevisionGridline(long companyId, long projectId, long bimModelRevisionGridlineId)
		{
			base.Channel.DeleteBimModelRevisionGridline(companyId, projectId, bimModelRevisionGridlineId);
		}

		public System.Threading.Tasks.Task DeleteBimModelRevisionGridlineAsync(long companyId, long projectId,
			long bimModelRevisionGridlineId)
		{
			return base.Channel.DeleteBimModelRevisionGridlineAsync(companyId, projectId, bimModelRevisionGridlineId);
		}
	}
}
