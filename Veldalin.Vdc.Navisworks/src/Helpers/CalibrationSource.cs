/*
 * Says which side a calibration concerns: drawing, model, both, or none.
 */
namespace Veldalin.Vdc.Navisworks.Helpers {
    public enum CalibrationSource {
        Drawing,
        Model,
        DrawingAndModel,
        None
    }
}
