#pragma warning disable 1591

namespace Veldalin.Vdc.Revit.S3Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="S3Service.IS3Service", CallbackContract=typeof(IS3ServiceCallback))]
    public interface IS3Service {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IS3Service/UploadPaths")]
        void UploadPaths(long companyId, long projectId, string[] paths);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IS3Service/UploadPaths")]
        System.Threading.Tasks.Task UploadPathsAsync(long companyId, long projectId, string[] paths);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IS3Service/UploadPath")]
        void UploadPath(long companyId, long projectId, string path, string mimeType, string responseFilename);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IS3Service/UploadPath")]
        System.Threading.Tasks.Task UploadPathAsync(long companyId, long projectId, string path, string mimeType, string responseFilename);
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IS3ServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IS3Service/OnUploadPath")]
        void OnUploadPath(string path, string uuid, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IS3Service/OnUploadPaths")]
        void OnUploadPaths(System.Collections.Generic.Dictionary<string, string> uuids, bool success);
        
    }
}

#pragma warning restore 1591
