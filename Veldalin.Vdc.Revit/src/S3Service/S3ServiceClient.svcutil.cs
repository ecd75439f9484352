namespace Veldalin.Vdc.Revit.S3Service
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class S3ServiceClient : System.ServiceModel.DuplexClientBase<IS3Service>, IS3Service
	{
		public S3ServiceClient(System.ServiceModel.InstanceContext callbackInstance) :
			base(callbackInstance)
		{
		}

		public S3ServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) :
			base(callbackInstance, endpointConfigurationName)
		{
		}

		public S3ServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			string remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public S3ServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public S3ServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, binding, remoteAddress)
		{
		}

		public void UploadPaths(long companyId, long projectId, string[] paths)
		{
			base.Channel.UploadPaths(companyId, projectId, paths);
		}

		public System.Threading.Tasks.Task UploadPathsAsync(long companyId, long projectId, string[] paths)
		{
			return base.Channel.UploadPathsAsync(companyId, projectId, paths);
		}

		public void UploadPath(long companyId, long projectId, string path, string mimeType, string responseFilename)
		{
			base.Channel.UploadPath(companyId, projectId, path, mimeType, responseFilename);
		}

		public System.Threading.Tasks.Task UploadPathAsync(long companyId, long projectId, string path, string mimeType,
			string responseFilename)
		{
			return base.Channel.UploadPathAsync(companyId, projectId, path, mimeType, responseFilename);
		}
	}
}
