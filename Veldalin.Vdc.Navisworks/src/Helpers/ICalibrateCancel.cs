/*
 * Subscriber contract told that calibration for the given source was cancelled.
 */
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface ICalibrateCancel : ISubscriber {
        void CalibrateCancel(CalibrationSource source);
    }
}
