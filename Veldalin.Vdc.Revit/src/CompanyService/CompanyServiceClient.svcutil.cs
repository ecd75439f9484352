namespace Veldalin.Vdc.Revit.CompanyService
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class CompanyServiceClient : System.ServiceModel.DuplexClientBase<ICompanyService>, ICompanyService
	{
		public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance) :
			base(callbackInstance)
		{
		}

		public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) :
			base(callbackInstance, endpointConfigurationName)
		{
		}

		public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			string remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, endpointConfigurationName, remoteAddress)
		{
		}

		public CompanyServiceClient(System.ServiceModel.InstanceContext callbackInstance,
			System.ServiceModel.Channels.Binding binding,
			System.ServiceModel.EndpointAddress remoteAddress) :
				base(callbackInstance, binding, remoteAddress)
		{
		}

		public void GetCompanies()
		{
			base.Channel.GetCompanies();
		}

		public System.Threading.Tasks.Task GetCompaniesAsync()
		{
			return base.Channel.GetCompaniesAsync();
		}

		public void GetCompany(long companyId)
		{
			base.Channel.GetCompany(companyId);
		}

		public System.Threading.Tasks.Task GetCompanyAsync(long companyId)
		{
			return base.Channel.GetCompanyAsync(companyId);
		}

		public void GetTrades(long companyId)
		{
			base.Channel.GetTrades(companyId);
		}

		public System.Threading.Tasks.Task GetTradesAsync(long companyId)
		{
			return base.Channel.GetTradesAsync(companyId);
		}
	}
}
