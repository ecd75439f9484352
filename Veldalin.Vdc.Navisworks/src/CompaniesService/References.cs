namespace Veldalin.Vdc.Navisworks.CompaniesService {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "CompaniesService.ICompanyService", CallbackContract = typeof(Veldalin.Vdc.Navisworks.CompaniesService.ICompanyServiceCallback))]
    public interface ICompanyService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/GetCompanies")]
        void GetCompanies();

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/GetCompanies")]
        System.Threading.Tasks.Task GetCompaniesAsync();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/GetCompany")]
        void GetCompany(long companyId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/GetCompany")]
        System.Threading.Tasks.Task GetCompanyAsync(long companyId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/GetTrades")]
        void GetTrades(long companyId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/GetTrades")]
        System.Threading.Tasks.Task GetTradesAsync(long companyId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ICompanyServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/OnGetCompanies")]
        void OnGetCompanies(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinCompany[] companies, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/OnGetCompany")]
        void OnGetCompany(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinCompany company, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICompanyService/OnGetTrades")]
        void OnGetTrades(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinTrade[] trades, bool success);
    }
}
