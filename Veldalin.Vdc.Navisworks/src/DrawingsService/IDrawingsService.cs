#pragma warning disable 1591

namespace Veldalin.Vdc.Navisworks.DrawingsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="DrawingsService.IDrawingsService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.DrawingsService.IDrawingsServiceCallback))]
    public interface IDrawingsService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDrawingsService/GetDrawings")]
        void GetDrawings(long companyId, long projectId, long drawingAreaId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDrawingsService/GetDrawings")]
        System.Threading.Tasks.Task GetDrawingsAsync(long companyId, long projectId, long drawingAreaId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDrawingsService/GetDrawingAreas")]
        void GetDrawingAreas(long companyId, long projectId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDrawingsService/GetDrawingAreas")]
        System.Threading.Tasks.Task GetDrawingAreasAsync(long companyId, long projectId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IDrawingsServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDrawingsService/OnGetDrawings")]
        void OnGetDrawings(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinDrawing[] drawings, bool success, bool areaEnable);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IDrawingsService/OnGetDrawingAreas")]
        void OnGetDrawingAreas(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinDrawingArea[] areas, bool success);
    }
}

#pragma warning restore 1591
