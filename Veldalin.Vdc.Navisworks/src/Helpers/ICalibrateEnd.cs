/*
 * Subscriber contract told that calibration for a source ended, with two Navisworks 2D points.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface ICalibrateEnd : ISubscriber {
        void CalibrateEnd(CalibrationSource source, Point2D p1, Point2D p2);
    }
}
