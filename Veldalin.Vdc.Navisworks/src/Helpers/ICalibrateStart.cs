/*
 * Subscriber contract told that calibration has started for the given source.
 */
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface ICalibrateStart : ISubscriber {
        void CalibrateStart(CalibrationSource source);
    }
}
