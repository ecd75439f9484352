/*
 * Subscriber contract that receives an array of drawings to add as RFI drawings.
 */
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IAddRfiDrawings : ISubscriber {
        void AddRfiDrawings(VeldalinDrawing[] drawings);
    }
}
