/*
 * Defines a duplex contract for the plans of BIM model revisions. The client sends one-way
 * requests to delete plans, list them by revision, list them by level ids or post them, and the
 * service replies by calling IBimModelRevisionPlansServiceCallback on the client. Every request
 * and every callback is one-way, so no request method returns data, and each outcome arrives later
 * with a success flag. The blocking and Task-based forms of each request share one Action.
 */
namespace Veldalin.Vdc.Navisworks.BimModelRevisionPlansService
{


    /// <summary>
    /// CallbackContract requires a duplex-capable binding, and a client channel for this contract
    /// has to be created with an InstanceContext that wraps the callback object.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimModelRevisionPlansService.IBimModelRevisionPlansService", CallbackContract=typeof(IBimModelRevisionPlansServiceCallback))]
    public interface IBimModelRevisionPlansService
    {
        
        /// <summary>
        /// The callback OnDeleteBimModelRevisionPlan returns the plan id along with its flag, so
        /// the results of several deletes can be told apart.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/DeleteBimModelRevisionPlan")]
        void DeleteBimModelRevisionPlan(long companyId, long projectId, long bimModelRevisionPlanId);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/DeleteBimModelRevisionPlan")]
        System.Threading.Tasks.Task DeleteBimModelRevisionPlanAsync(long companyId, long projectId, long bimModelRevisionPlanId);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/GetBimModelRevisionPlans")]
        void GetBimModelRevisionPlans(long companyId, long projectId, long bimModelRevisionId);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/GetBimModelRevisionPlans")]
        System.Threading.Tasks.Task GetBimModelRevisionPlansAsync(long companyId, long projectId, long bimModelRevisionId);
        
        /// <summary>
        /// Takes an array of level ids in one request, and a null or empty array is sent as given.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/GetBimModelRevisionPlansByLevel")]
        void GetBimModelRevisionPlansByLevel(long companyId, long projectId, long[] bimLevelIds);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/GetBimModelRevisionPlansByLevel")]
        System.Threading.Tasks.Task GetBimModelRevisionPlansByLevelAsync(long companyId, long projectId, long[] bimLevelIds);
        
        /// <summary>
        /// Posts an array of plans in one message, and OnPostBimModelRevisionPlans answers with an
        /// array of plans and one flag for the whole batch.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/PostBimModelRevisionPlans")]
        void PostBimModelRevisionPlans(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionPlan[] bimModelRevisionPlans);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/PostBimModelRevisionPlans")]
        System.Threading.Tasks.Task PostBimModelRevisionPlansAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionPlan[] bimModelRevisionPlans);
    }


    /// <summary>
    /// Implemented by the client and invoked by the service over the same duplex channel.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimModelRevisionPlansServiceCallback
    {
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/OnDeleteBimModelRevisionPlan")]
        void OnDeleteBimModelRevisionPlan(long bimModelRevisionPlanId, bool success);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/OnGetBimModelRevisionPlans")]
        void OnGetBimModelRevisionPlans(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionPlan[] bimModelRevisionPlans, bool success);
        
        /// <summary>
        /// Passes back the level ids alongside the plans, so a handler can tell which level query
        /// the plans answer.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/OnGetBimModelRevisionPlansByLevelId")]
        void OnGetBimModelRevisionPlansByLevelId(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionPlan[] bimModelRevisionPlans, long[] bimLevelIds, bool success);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimModelRevisionPlansService/OnPostBimModelRevisionPlans")]
        void OnPostBimModelRevisionPlans(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionPlan[] bimModelRevisionPlans, bool success);
    }
}
