namespace Veldalin.Vdc.Revit.LogService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class LogServiceClient : System.ServiceModel.ClientBase<ILogService>, ILogService
	{
		public LogServiceClient()
		{
		}

		public LogServiceClient(string endpointConfigurationName) :
			base(endpointConfigurationName)
		{
		}

		public LogServiceClient(string endpointConfigurationName, string remoteAddress) :
			base(endpointConfigurationName, remoteAddress)
		{
		}

		public LogServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
			base(endpointConfigurationName, remoteAddress)
		{
		}

		public LogServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
			base(binding, remoteAddress)
		{
		}

		public void Debug(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message)
		{
			base.Channel.Debug(project, message);
		}

		public System.Threading.Tasks.Task DebugAsync(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message)
		{
			return base.Channel.DebugAsync(project, message);
		}

		public void Verbose(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message)
		{
			base.Channel.Verbose(project, message);
		}

		public System.Threading.Tasks.Task VerboseAsync(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message)
		{
			return base.Channel.VerboseAsync(project, message);
		}

		public void Information(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message)
		{
			base.Channel.Information(project, message);
		}

		public System.Threading.Tasks.Task InformationAsync(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project,
			string message)
		{
			return base.Channel.InformationAsync(project, message);
		}

		public void Error(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message)
		{
			base.Channel.Error(project, message);
		}

		public System.Threading.Tasks.Task ErrorAsync(Veldalin.Vdc.Utilities.Logging.LogHelper.Project project, string message)
		{
			return base.Channel.ErrorAsync(project, message);
		}
	}
}
