/*
 * Subscriber contract receiving a calibration result for a source as two Navisworks 2D points.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface ICalibrateResult : ISubscriber {
        void CalibrateResult(CalibrationSource source, Point2D p1, Point2D p2);
    }
}
