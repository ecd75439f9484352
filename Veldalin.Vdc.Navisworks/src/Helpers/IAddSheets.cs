/*
 * Subscriber contract that receives one drawing paired with a BIM level.
 */
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IAddSheets : ISubscriber {
        void AddSheets(VeldalinDrawing drawing, BimLevel level);
    }
}
