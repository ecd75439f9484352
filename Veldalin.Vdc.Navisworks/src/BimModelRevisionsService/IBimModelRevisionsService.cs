/*
 * Defines the request-reply contract for BIM model revisions: list them by file id, list them by a
 * set of revision ids, or post a new revision object. Each reply comes wrapped in the utilities
 * Result type, and each operation has a blocking form and a Task-based form that share one Action,
 * so WCF dispatches both as one operation.
 */
namespace Veldalin.Vdc.Navisworks.BimModelRevisionsService
{


    /// <summary>
    /// No CallbackContract is set, so unlike the levels and plans contracts, this one works over a
    /// plain request-reply binding.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimModelRevisionsService.IBimModelRevisionsService")]
    public interface IBimModelRevisionsService
    {
        
        /// <summary>
        /// Looks up revisions by a single bimFileId, while GetBimModelRevisions takes a list of
        /// revision ids instead.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimModelRevisionsService/GetBimModelRevisionsByFileId", ReplyAction="http://tempuri.org/IBimModelRevisionsService/GetBimModelRevisionsByFileIdResponse")]
        Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>> GetBimModelRevisionsByFileId(long companyId, long projectId, long bimFileId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimModelRevisionsService/GetBimModelRevisionsByFileId", ReplyAction="http://tempuri.org/IBimModelRevisionsService/GetBimModelRevisionsByFileIdResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>>> GetBimModelRevisionsByFileIdAsync(long companyId, long projectId, long bimFileId);
        
        /// <summary>
        /// The whole list of ids goes into one request, and a null or empty list is passed on
        /// unchanged.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimModelRevisionsService/GetBimModelRevisions", ReplyAction="http://tempuri.org/IBimModelRevisionsService/GetBimModelRevisionsResponse")]
        Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>> GetBimModelRevisions(long companyId, long projectId, System.Collections.Generic.List<long> bimModelRevisionIds);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimModelRevisionsService/GetBimModelRevisions", ReplyAction="http://tempuri.org/IBimModelRevisionsService/GetBimModelRevisionsResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>>> GetBimModelRevisionsAsync(long companyId, long projectId, System.Collections.Generic.List<long> bimModelRevisionIds);
        
        /// <summary>
        /// Sends a whole BimModelRevision object, so all of its serializable members travel with
        /// the request, and the returned Result holds the service's reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimModelRevisionsService/PostBimModelRevision", ReplyAction="http://tempuri.org/IBimModelRevisionsService/PostBimModelRevisionResponse")]
        Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision> PostBimModelRevision(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision);
        
        /// <summary>
        /// Completes when the reply message arrives, so the caller can await it without blocking a
        /// thread.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBimModelRevisionsService/PostBimModelRevision", ReplyAction="http://tempuri.org/IBimModelRevisionsService/PostBimModelRevisionResponse")]
        System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision>> PostBimModelRevisionAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevision bimModelRevision);
    }
}
