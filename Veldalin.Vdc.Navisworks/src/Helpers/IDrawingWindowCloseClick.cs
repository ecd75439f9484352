/*
 * Subscriber contract with a parameterless notification of a close click on the drawing window.
 */
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IDrawingWindowCloseClick : ISubscriber {
        void DrawingWindowCloseClick();
    }
}
