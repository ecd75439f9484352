/*
 * Defines a duplex contract for BIM files: the client sends one-way requests, and the service
 * answers later by calling the methods of IBimFilesServiceCallback on the client. Because of the
 * callback, the contract needs a duplex-capable binding, and the client side needs an
 * InstanceContext that holds the callback object.
 */
namespace Veldalin.Vdc.Navisworks.BimFilesService
{


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimFilesService.IBimFilesService", CallbackContract=typeof(IBimFilesServiceCallback))]
    public interface IBimFilesService
    {
        
        /// <summary>
        /// This is a one-way call. It returns once the message is sent, returns no data and does
        /// not report service errors, so results arrive only through a callback.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/GetGlobalBimFiles")]
        void GetGlobalBimFiles(System.Guid guid, string fileName);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/GetGlobalBimFiles")]
        System.Threading.Tasks.Task GetGlobalBimFilesAsync(System.Guid guid, string fileName);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/PostBimFile")]
        void PostBimFile(long companyId, long projectId, System.Guid fileUuid, string fileName);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/PostBimFile")]
        System.Threading.Tasks.Task PostBimFileAsync(long companyId, long projectId, System.Guid fileUuid, string fileName);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/DeleteBimFile")]
        void DeleteBimFile(long companyId, long projectId, long bimFileId);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/DeleteBimFile")]
        System.Threading.Tasks.Task DeleteBimFileAsync(long companyId, long projectId, long bimFileId);
    }


    /// <summary>
    /// Implemented on the client. The service invokes these methods, each of them one-way, and
    /// every one reports a success flag.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimFilesServiceCallback
    {
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/OnGetBimFile")]
        void OnGetBimFile(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFile association, bool success);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/OnPostBimFile")]
        void OnPostBimFile(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFile association, bool success);
        
        /// <summary>
        /// Carries only a success flag and no id, so a handler cannot tell from this message alone
        /// which delete it answers.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimFilesService/OnDeleteBimFile")]
        void OnDeleteBimFile(bool success);
    }
}
