/*
 * Defines four request-reply operations on BIM file extractions. Each operation appears twice, in
 * a blocking form and a Task-based form with the same Action and ReplyAction, and WCF reads each
 * pair as one operation, so a change to one member's Action must also be made to its twin. The
 * Action URIs sit under the default contract namespace and must match the service's contract
 * exactly for messages to be dispatched.
 */
namespace Veldalin.Vdc.Navisworks.BimFileExtractionsService
{


    /// <summary>
    /// ConfigurationName is the value that the contract attribute of a client endpoint in the
    /// config must carry for this contract to be found.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimFileExtractionsService.IBimFileExtractionsService")]
    public interface IBimFileExtractionsService
    {
        
        /// <summary>
        /// Delete replies with a bare bool, while the other operations wrap their data in Result.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileExtractionsService/DeleteBimFileExtraction", ReplyAction="http://tempuri.org/IBimFileExtractionsService/DeleteBimFileExtractionResponse")]
        bool DeleteBimFileExtraction(long companyId, long projectId, long bimFileExtractionId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileExtractionsService/DeleteBimFileExtraction", ReplyAction="http://tempuri.org/IBimFileExtractionsService/DeleteBimFileExtractionResponse")]
        System.Threading.Tasks.Task<bool> DeleteBimFileExtractionAsync(long companyId, long projectId, long bimFileExtractionId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileExtractionsService/GetBimFileExtraction", ReplyAction="http://tempuri.org/IBimFileExtractionsService/GetBimFileExtractionResponse")]
        Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction> GetBimFileExtraction(long companyId, long projectId, long bimFileExtractionId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileExtractionsService/GetBimFileExtraction", ReplyAction="http://tempuri.org/IBimFileExtractionsService/GetBimFileExtractionResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction>> GetBimFileExtractionAsync(long companyId, long projectId, long bimFileExtractionId);
        
        /// <summary>
        /// bimFileId is nullable, so this operation can be called with or without a file id, and
        /// the list of status strings goes in as sent.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileExtractionsService/GetBimFileExtractions", ReplyAction="http://tempuri.org/IBimFileExtractionsService/GetBimFileExtractionsResponse")]
        Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction>> GetBimFileExtractions(long companyId, long projectId, long? bimFileId, System.Collections.Generic.List<string> statuses);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileExtractionsService/GetBimFileExtractions", ReplyAction="http://tempuri.org/IBimFileExtractionsService/GetBimFileExtractionsResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction>>> GetBimFileExtractionsAsync(long companyId, long projectId, long? bimFileId, System.Collections.Generic.List<string> statuses);
        
        /// <summary>
        /// Takes two ids, bimFileUploadId and bimModelRevisionId, rather than an extraction object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileExtractionsService/PostBimFileExtraction", ReplyAction="http://tempuri.org/IBimFileExtractionsService/PostBimFileExtractionResponse")]
        Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction> PostBimFileExtraction(long companyId, long projectId, long bimFileUploadId, long bimModelRevisionId);
        
        /// <summary>
        /// Returns a Task that completes when the reply message arrives, and the service receives
        /// the same request as it does from the blocking form.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimFileExtractionsService/PostBimFileExtraction", ReplyAction="http://tempuri.org/IBimFileExtractionsService/PostBimFileExtractionResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction>> PostBimFileExtractionAsync(long companyId, long projectId, long bimFileUploadId, long bimModelRevisionId);
    }
}
