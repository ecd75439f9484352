namespace Veldalin.Vdc.Revit.BimModelsService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class BimModelsServiceClient : System.ServiceModel.DuplexClientBase<IBimModelsService>,
		IBimModelsService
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

		public void DeleteBimModel(long companyId, long projectId, long bimModelId)
		{
			base.Channel.DeleteBimModel(companyId, projectId, bimModelId);
		}

		public System.Threading.Tasks.Task DeleteBimModelAsync(long companyId, long projectId, long bimModelId)
		{
			return base.Channel.DeleteBimModelAsync(companyId, projectId, bimModelId);
		}

		public Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel GetBimModel(long companyId, long projectId, long bimModelId)
		{
			return base.Channel.GetBimModel(companyId, projectId, bimModelId);
		}

		public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel> GetBimModelAsync(long companyId,
			long projectId, long bimModelId)
		{
			return base.Channel.GetBimModelAsync(companyId, projectId, bimModelId);
		}

		public void GetBimModels(long companyId, long projectId, long bimFileId)
		{
			base.Channel.GetBimModels(companyId, projectId, bimFileId);
		}

		public System.Threading.Tasks.Task GetBimModelsAsync(long companyId, long projectId, long bimFileId)
		{
			return base.Channel.GetBimModelsAsync(companyId, projectId, bimFileId);
		}

		public void GetProjectBimModels(long companyId, long projectId)
		{
			base.Channel.GetProjectBimModels(companyId, projectId);
		}

		public System.Threading.Tasks.Task GetProjectBimModelsAsync(long companyId, long projectId)
		{
			return base.Channel.GetProjectBimModelsAsync(companyId, projectId);
		}

		public void PostBimModel(long companyId, long projectId, string title)
		{
			base.Channel.PostBimModel(companyId, projectId, title);
		}

		public System.Threading.Tasks.Task PostBimModelAsync(long companyId, long projectId, string title)
		{
			return base.Channel.PostBimModelAsync(companyId, projectId, title);
		}

		public void PatchBimModelRevision(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision)
		{
			base.Channel.PatchBimModelRevision(companyId, projectId, bimModelRevision);
		}

		public System.Threading.Tasks.Task PatchBimModelRevisionAsync(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision)
		{
			return base.Channel.PatchBimModelRevisionAsync(companyId, projectId, bimModelRevision);
		}

		public void PostBimModelRevision(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision)
		{
			base.Channel.PostBimModelRevision(companyId, projectId, bimModelRevision);
		}

		public System.Threading.Tasks.Task PostBimModelRevisionAsync(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision)
		{
			return base.Channel.PostBimModelRevisionAsync(companyId, projectId, bimModelRevision);
		}

		public void PostBimGeometryFileBundle(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGeometryFileBundle bimModelFileBundle)
		{
			base.Channel.PostBimGeometryFileBundle(companyId, projectId, bimModelFileBundle);
		}

		public System.Threading.Tasks.Task PostBimGeometryFileBundleAsync(long companyId, long projectId,
			Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGeometryFileBundle bimModelFileBundle)
		{
			return base.Channel.PostBimGeometryFileBundleAsync(companyId, projectId, bimModelFileBundle);
		}
	}
}
