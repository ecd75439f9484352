/*
 * Defines the request-reply contract for BIM file uploads: fetch one by id, fetch all for a
 * project, or create one from a file id and an upload id given as a string. Every operation exists
 * in a blocking form and a Task-based form that share one Action, and every reply is wrapped in
 * the utilities Result type.
 */
namespace Veldalin.Vdc.Navisworks.BimFileUploadsService
{


    /// <summary>
    /// No CallbackContract is set, so a plain request-reply binding is enough, and each call
    /// blocks, or its Task waits, until the reply comes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimFileUploadsService.IBimFileUploadsService")]
    public interface IBimFileUploadsService
    {
        
        /// <summary>
        /// Returns the upload wrapped in Result, and the client side adds no checks to the three
        /// ids.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileUploadsService/GetBimFileUpload", ReplyAction="http://tempuri.org/IBimFileUploadsService/GetBimFileUploadResponse")]
        Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload> GetBimFileUpload(long companyId, long projectId, long bimFileUploadId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileUploadsService/GetBimFileUpload", ReplyAction="http://tempuri.org/IBimFileUploadsService/GetBimFileUploadResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload>> GetBimFileUploadAsync(long companyId, long projectId, long bimFileUploadId);
        
        /// <summary>
        /// Takes no id beyond the company and project ids.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileUploadsService/GetBimFileUploads", ReplyAction="http://tempuri.org/IBimFileUploadsService/GetBimFileUploadsResponse")]
        Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload>> GetBimFileUploads(long companyId, long projectId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileUploadsService/GetBimFileUploads", ReplyAction="http://tempuri.org/IBimFileUploadsService/GetBimFileUploadsResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload>>> GetBimFileUploadsAsync(long companyId, long projectId);
        
        /// <summary>
        /// uploadUuid is a string here, not a Guid, so nothing about its type checks its format
        /// before the request is sent.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileUploadsService/PostBimFileUpload", ReplyAction="http://tempuri.org/IBimFileUploadsService/PostBimFileUploadResponse")]
        Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload> PostBimFileUpload(long companyId, long projectId, long bimFileId, string uploadUuid);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileUploadsService/PostBimFileUpload", ReplyAction="http://tempuri.org/IBimFileUploadsService/PostBimFileUploadResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileUpload>> PostBimFileUploadAsync(long companyId, long projectId, long bimFileId, string uploadUuid);
    }
}
