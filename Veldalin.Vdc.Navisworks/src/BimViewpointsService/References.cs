namespace Veldalin.Vdc.Navisworks.BimViewpointsService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="BimViewpointsService.IBimViewpointsService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.BimViewpointsService.IBimViewpointsServiceCallback))]
    public interface IBimViewpointsService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/GetBimModelRevisionViewpoints")]
        void GetBimModelRevisionViewpoints(long companyId, long projectId, long bimModelRevisionId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/GetBimModelRevisionViewpoints")]
        System.Threading.Tasks.Task GetBimModelRevisionViewpointsAsync(long companyId, long projectId, long bimModelRevisionId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/PostBimViewpoint")]
        void PostBimViewpoint(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint bimViewpoint);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/PostBimViewpoint")]
        System.Threading.Tasks.Task PostBimViewpointAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint bimViewpoint);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/PostBimViewpoints")]
        void PostBimViewpoints(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint[] bimViewpoint);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/PostBimViewpoints")]
        System.Threading.Tasks.Task PostBimViewpointsAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint[] bimViewpoint);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/PostBimViewpointAssociation")]
        void PostBimViewpointAssociation(long companyId, long projectId, long bimViewpointId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/PostBimViewpointAssociation")]
        System.Threading.Tasks.Task PostBimViewpointAssociationAsync(long companyId, long projectId, long bimViewpointId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/PostBimModelRevisionViewpointsAssociation")]
        void PostBimModelRevisionViewpointsAssociation(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionViewpointAssociation[] bimModelRevisionViewpointAssociations);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/PostBimModelRevisionViewpointsAssociation")]
        System.Threading.Tasks.Task PostBimModelRevisionViewpointsAssociationAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionViewpointAssociation[] bimModelRevisionViewpointAssociations);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/DeleteBimViewpointAssociation")]
        void DeleteBimViewpointAssociation(long companyId, long projectId, long bimViewpointId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/DeleteBimViewpointAssociation")]
        System.Threading.Tasks.Task DeleteBimViewpointAssociationAsync(long companyId, long projectId, long bimViewpointId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IBimViewpointsServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/OnGetBimModelRevisionViewpoints")]
        void OnGetBimModelRevisionViewpoints(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionViewpoint[] bimModelRevisionViewpoints, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/OnPostBimViewpoint")]
        void OnPostBimViewpoint(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint viewpoint, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/OnPostBimViewpoints")]
        void OnPostBimViewpoints(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimViewpoint[] viewpoints, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/OnPostBimViewpointAssociation")]
        void OnPostBimViewpointAssociation(bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/OnPostBimModelRevisionViewpointsAssociation")]
        void OnPostBimModelRevisionViewpointsAssociation(Veldalin.Vdc.Utilities.VeldalinApiObjects.BimModelRevisionViewpointAssociation[] bimModelRevisionViewpointAssociations, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IBimViewpointsService/OnDeleteBimViewpointAssociation")]
        void OnDeleteBimViewpointAssociation(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinItem veldalinItem, bool success);
    }
}
