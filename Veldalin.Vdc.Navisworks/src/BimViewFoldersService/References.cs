namespace Veldalin.Vdc.Navisworks.BimViewFoldersService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimViewFoldersService.IBimViewFoldersService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.BimViewFoldersService.IBimViewFoldersServiceCallback))]
    public interface IBimViewFoldersService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewFoldersService/GetBimViewFolders")]
        void GetBimViewFolders(long companyId, long projectId, long bimFileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewFoldersService/GetBimViewFolders")]
        System.Threading.Tasks.Task GetBimViewFoldersAsync(long companyId, long projectId, long bimFileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewFoldersService/PostNestedBimViewFolders")]
        void PostNestedBimViewFolders(long companyId, long projectId, string[][] paths, long bimFileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewFoldersService/PostNestedBimViewFolders")]
        System.Threading.Tasks.Task PostNestedBimViewFoldersAsync(long companyId, long projectId, string[][] paths, long bimFileId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimViewFoldersServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewFoldersService/OnGetBimViewFolders")]
        void OnGetBimViewFolders(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewFolder[] folders, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewFoldersService/OnPostNestedBimViewFolders")]
        void OnPostNestedBimViewFolders(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewFolder[] folders, bool success);
    }
}
