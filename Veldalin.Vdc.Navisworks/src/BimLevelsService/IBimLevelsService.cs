/*
 * Defines a duplex contract for BIM levels: one-way requests to create, update, list and delete
 * levels go to the service, and the outcomes come back as calls on IBimLevelsServiceCallback,
 * which the client implements. None of the request methods returns data, so a caller has to keep
 * its callback object alive and match replies to requests using the arguments each callback
 * carries. Each request exists in a blocking form and a Task-based form that share one Action.
 */
namespace Veldalin.Vdc.Navisworks.BimLevelsService
{


    /// <summary>
    /// CallbackContract ties the callback interface to this contract, so the endpoint must use a
    /// binding that supports duplex messaging.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimLevelsService.IBimLevelsService", CallbackContract=typeof(IBimLevelsServiceCallback))]
    public interface IBimLevelsService
    {
        
        /// <summary>
        /// Sends a single level, and the reply comes back as OnPostBimLevel with the level and a
        /// success flag.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/PostBimLevel")]
        void PostBimLevel(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel bimLevel);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/PostBimLevel")]
        System.Threading.Tasks.Task PostBimLevelAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel bimLevel);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/PatchBimLevel")]
        void PatchBimLevel(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel bimLevel);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/PatchBimLevel")]
        System.Threading.Tasks.Task PatchBimLevelAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel bimLevel);
        
        /// <summary>
        /// Lists the levels for one file id, and the result arrives as OnGetBimLevels with an array
        /// of levels.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/GetBimLevels")]
        void GetBimLevels(long companyId, long projectId, long bimfileId);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/GetBimLevels")]
        System.Threading.Tasks.Task GetBimLevelsAsync(long companyId, long projectId, long bimfileId);
        
        /// <summary>
        /// Sends many levels in one message. The reply, OnPostBimLevels, carries two arrays, levels
        /// and errors, plus one success flag for the whole batch.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/PostBimLevels")]
        void PostBimLevels(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel[] bimLevel);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/PostBimLevels")]
        System.Threading.Tasks.Task PostBimLevelsAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel[] bimLevel);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/DeleteLevel")]
        void DeleteLevel(long companyId, long projectId, long levelId);
        
        /// <summary>
        /// The Task completes when the message has been sent, not when the level is deleted, and
        /// the outcome comes through OnDeleteLevel.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/DeleteLevel")]
        System.Threading.Tasks.Task DeleteLevelAsync(long companyId, long projectId, long levelId);
    }


    /// <summary>
    /// Every method here is one-way, so the service does not wait for the client's handler to
    /// finish.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimLevelsServiceCallback
    {
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/OnPostBimLevel")]
        void OnPostBimLevel(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel level, bool success);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/OnPatchBimLevel")]
        void OnPatchBimLevel(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel level, bool success);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/OnPostBimLevels")]
        void OnPostBimLevels(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel[] levels, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel[] errors, bool success);
        
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/OnGetBimLevels")]
        void OnGetBimLevels(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimLevel[] levels, bool success);
        
        /// <summary>
        /// Echoes the levelId, which lets a handler match the result to one of several pending
        /// deletes.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimLevelsService/OnDeleteLevel")]
        void OnDeleteLevel(long levelId, bool success);
    }
}
