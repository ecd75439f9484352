/*
 * Client for the extractions service. Each method hands its arguments unchanged to base.Channel,
 * which ClientBase creates on first access, using the endpoint settings chosen by the constructor.
 * The blocking and Async method in each pair reach the same operation, and the Async ones return
 * the channel's Task, which completes when the reply arrives. After a communication failure the
 * channel is faulted, so the instance has to be aborted and replaced rather than reused.
 */
namespace Veldalin.Vdc.Navisworks.BimFileExtractionsService
{


    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BimFileExtractionsServiceClient : System.ServiceModel.ClientBase<Veldalin.Vdc.Navisworks.BimFileExtractionsService.IBimFileExtractionsService>, Veldalin.Vdc.Navisworks.BimFileExtractionsService.IBimFileExtractionsService
    {
        
        /// <summary>
        /// Requires exactly one endpoint for BimFileExtractionsService.IBimFileExtractionsService
        /// in the application config.
        /// </summary>
        public BimFileExtractionsServiceClient()
        {
        }
        
        public BimFileExtractionsServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        /// <summary>
        /// The config entry supplies the binding and behaviours, while remoteAddress replaces the
        /// address that entry names.
        /// </summary>
        public BimFileExtractionsServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public BimFileExtractionsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public BimFileExtractionsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        /// <summary>
        /// Returns the service's bool as it is, and this client adds no check on the ids or on the
        /// result.
        /// </summary>
        public bool DeleteBimFileExtraction(long companyId, long projectId, long bimFileExtractionId)
        {
            return base.Channel.DeleteBimFileExtraction(companyId, projectId, bimFileExtractionId);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteBimFileExtractionAsync(long companyId, long projectId, long bimFileExtractionId)
        {
            return base.Channel.DeleteBimFileExtractionAsync(companyId, projectId, bimFileExtractionId);
        }
        
        public Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction> GetBimFileExtraction(long companyId, long projectId, long bimFileExtractionId)
        {
            return base.Channel.GetBimFileExtraction(companyId, projectId, bimFileExtractionId);
        }
        
        /// <summary>
        /// Nothing is awaited here, so the caller gets the channel's Task directly.
        /// </summary>
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction>> GetBimFileExtractionAsync(long companyId, long projectId, long bimFileExtractionId)
        {
            return base.Channel.GetBimFileExtractionAsync(companyId, projectId, bimFileExtractionId);
        }
        
        /// <summary>
        /// bimFileId may be null and statuses may be null or empty. Both are sent unchanged, and
        /// what they mean is left to the service.
        /// </summary>
        public Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction>> GetBimFileExtractions(long companyId, long projectId, System.Nullable<long> bimFileId, System.Collections.Generic.List<string> statuses)
        {
            return base.Channel.GetBimFileExtractions(companyId, projectId, bimFileId, statuses);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<System.Collections.Generic.List<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction>>> GetBimFileExtractionsAsync(long companyId, long projectId, System.Nullable<long> bimFileId, System.Collections.Generic.List<string> statuses)
        {
            return base.Channel.GetBimFileExtractionsAsync(companyId, projectId, bimFileId, statuses);
        }
        
        /// <summary>
        /// Sends the two ids in one request and returns the reply, wrapped in Result, without
        /// inspecting it.
        /// </summary>
        public Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction> PostBimFileExtraction(long companyId, long projectId, long bimFileUploadId, long bimModelRevisionId)
        {
            return base.Channel.PostBimFileExtraction(companyId, projectId, bimFileUploadId, bimModelRevisionId);
        }
        
        public System.Threading.Tasks.Task<Veldalin.Vdc.Utilities.Result<Veldalin.Vdc.Utilities.VeldalinApiObjects.BimFileExtraction>> PostBimFileExtractionAsync(long companyId, long projectId, long bimFileUploadId, long bimModelRevisionId)
        {
            return base.Channel.PostBimFileExtractionAsync(companyId, projectId, bimFileUploadId, bimModelRevisionId);
        }
    }
}
