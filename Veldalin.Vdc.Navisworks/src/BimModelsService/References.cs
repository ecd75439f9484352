namespace Veldalin.Vdc.Navisworks.BimModelsService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimModelsService.IBimModelsService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.BimModelsService.IBimModelsServiceCallback))]
    public interface IBimModelsService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/DeleteBimModel")]
        void DeleteBimModel(long companyId, long projectId, long bimModelId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/DeleteBimModel")]
        System.Threading.Tasks.Task DeleteBimModelAsync(long companyId, long projectId, long bimModelId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimModelsService/GetBimModel", ReplyAction="http://tempuri.org/IBimModelsService/GetBimModelResponse")]
        Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel GetBimModel(long companyId, long projectId, long bimModelId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimModelsService/GetBimModel", ReplyAction="http://tempuri.org/IBimModelsService/GetBimModelResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel> GetBimModelAsync(long companyId, long projectId, long bimModelId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/GetBimModels")]
        void GetBimModels(long companyId, long projectId, long bimFileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/GetBimModels")]
        System.Threading.Tasks.Task GetBimModelsAsync(long companyId, long projectId, long bimFileId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/GetProjectBimModels")]
        void GetProjectBimModels(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/GetProjectBimModels")]
        System.Threading.Tasks.Task GetProjectBimModelsAsync(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/PostBimModel")]
        void PostBimModel(long companyId, long projectId, string title);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/PostBimModel")]
        System.Threading.Tasks.Task PostBimModelAsync(long companyId, long projectId, string title);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/PatchBimModelRevision")]
        void PatchBimModelRevision(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/PatchBimModelRevision")]
        System.Threading.Tasks.Task PatchBimModelRevisionAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/PostBimModelRevision")]
        void PostBimModelRevision(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/PostBimModelRevision")]
        System.Threading.Tasks.Task PostBimModelRevisionAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/PostBimGeometryFileBundle")]
        void PostBimGeometryFileBundle(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGeometryFileBundle bimModelFileBundle);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/PostBimGeometryFileBundle")]
        System.Threading.Tasks.Task PostBimGeometryFileBundleAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGeometryFileBundle bimModelFileBundle);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimModelsServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/OnDeleteBimModel")]
        void OnDeleteBimModel(bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/OnGetBimModels")]
        void OnGetBimModels(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel[] models, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/OnGetProjectBimModels")]
        void OnGetProjectBimModels(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel[] models, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/OnPostBimModel")]
        void OnPostBimModel(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModel model, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/OnPatchBimModelRevision")]
        void OnPatchBimModelRevision(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision revision, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/OnPostBimModelRevision")]
        void OnPostBimModelRevision(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision revision, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelsService/OnPostBimGeometryFileBundle")]
        void OnPostBimGeometryFileBundle(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimGeometryFileBundle bimGeometryFileBundle, bool success);
    }
}
