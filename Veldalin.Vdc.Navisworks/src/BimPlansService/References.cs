namespace Veldalin.Vdc.Navisworks.BimPlansService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimPlansService.IBimPlansService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.BimPlansService.IBimPlansServiceCallback))]
    public interface IBimPlansService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/PostBimPlan")]
        void PostBimPlan(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan bimPlan);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/PostBimPlan")]
        System.Threading.Tasks.Task PostBimPlanAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan bimPlan);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/PostBimPlanBatch")]
        void PostBimPlanBatch(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan[] bimPlans);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/PostBimPlanBatch")]
        System.Threading.Tasks.Task PostBimPlanBatchAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan[] bimPlans);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/DeleteBimPlan")]
        void DeleteBimPlan(long companyId, long projectId, long bimPlanId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/DeleteBimPlan")]
        System.Threading.Tasks.Task DeleteBimPlanAsync(long companyId, long projectId, long bimPlanId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimPlansServiceCallback {

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/OnPostBimPlan")]
        void OnPostBimPlan(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan plan, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/OnPostBimPlans")]
        void OnPostBimPlans(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan[] plans, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimPlan[] errors, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimPlansService/OnDeletePlan")]
        void OnDeletePlan(long bimPlanId, bool success);
    }
}
