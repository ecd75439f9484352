/*
 * Converts camera JSON between the Navisworks shape held by AutodeskCommonCamera and the BCF
 * camera shape, whose perspective_camera or orthogonal_camera object is modelled by the private
 * nested classes. ToBcfCamera goes from Navisworks to BCF and can rescale lengths to feet.
 * ToAutodeskCommonCamera first tries the Navisworks shape; if that fails, it reads BCF and
 * overlays it on a copy of the current viewpoint's camera. All three public conversions read
 * Application.ActiveDocument for units or aspect ratio, so they need an open document. Field of
 * view is converted between the BCF angle and the Navisworks vertical extent through the target
 * distance.
 */
using Autodesk.Navisworks.Api;
using Newtonsoft.Json;
using System;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public static class CameraConverter
    {
        /// <summary>
        /// Converts the provided camera to a BCF camera
        /// </summary>
        /// <param name="needUnitConvert">Whether the camera values need to be converted to feet</param>
        public static string ToBcfCamera(string json, bool needUnitConvert = false)
        {
            // Throws if the JSON is not in the Navisworks shape, because this direction has no BCF
            // fallback.
            var autodeskCommonCamera = JsonConvert.DeserializeObject<AutodeskCommonCamera>(json);

            // Lengths are multiplied by the document-to-feet factor only when requested, and
            // otherwise by 1. For a document in metres the factor is about 3.28, so a target
            // distance of 10 becomes about 32.8. The factor is narrowed to float before use.
            float factor = needUnitConvert ? (float)UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Feet) : 1f;
            // Vertical field of view in radians from the frustum height at the target distance,
            // used only by the perspective branch. VerticalExtent 2 and TargetDistance 1 give
            // 2·atan(1) = π/2, written out as 90 degrees. A zero TargetDistance with a positive
            // extent makes the ratio infinite and the angle π.
            var fieldOfView = 2 * Math.Atan(autodeskCommonCamera.VerticalExtent / (2 * autodeskCommonCamera.TargetDistance));

            // This is an exact, case-sensitive match. Every other projection string, including
            // "Orthographic", produces an orthogonal camera.
            if (autodeskCommonCamera.Projection == "Perspective")
            {
                // Direction vectors get scale 1 because they carry no length unit; only the
                // position and the target distance are rescaled. Unit names feet when rescaled,
                // and otherwise the document's own unit.
                var bcfPerspectiveCamera = new BcfPerspectiveCamera
                {
                    CameraUpVector = ToBcfCoordinate(autodeskCommonCamera.UpDirection, 1f),
                    CameraDirection = ToBcfCoordinate(autodeskCommonCamera.ViewDirection, 1f),
                    CameraViewPoint = ToBcfCoordinate(autodeskCommonCamera.Position, factor),
                    FieldOfView = ConvertRadiansToDegrees(fieldOfView),
                    TargetDistance = autodeskCommonCamera.TargetDistance * factor,
                    Unit = needUnitConvert ? UnitConverter.UnitAbbreviation(Units.Feet): UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units)
                };

                var perspectiveCameraWrapper = new BcfPerspectiveCameraWrapper
                {
                    PerspectiveCamera = bcfPerspectiveCamera
                };

                return JsonConvert.SerializeObject(perspectiveCameraWrapper);
            }
            else
            {
                // ViewToWorldScale is always written as 1.0, and VerticalExtent is rescaled like
                // the other lengths.
                var orthogonalCamera = new BcfOrthogonalCamera
                {
                    CameraUpVector = ToBcfCoordinate(autodeskCommonCamera.UpDirection, 1f),
                    CameraDirection = ToBcfCoordinate(autodeskCommonCamera.ViewDirection, 1f),
                    CameraViewPoint = ToBcfCoordinate(autodeskCommonCamera.Position, factor),
                    TargetDistance = autodeskCommonCamera.TargetDistance * factor,
                    VerticalExtent = autodeskCommonCamera.VerticalExtent * factor,
                    ViewToWorldScale = 1.0,
                    Unit = needUnitConvert ? UnitConverter.UnitAbbreviation(Units.Feet) : UnitConverter.UnitAbbreviation(Application.ActiveDocument.Units)
                };

                var orthogonalCameraWrapper = new BcfOrthogonalCameraWrapper
                {
                    OrthogonalCamera = orthogonalCamera
                };

                return JsonConvert.SerializeObject(orthogonalCameraWrapper);
            }
        }

        /// <summary>
        /// Extension on string. JSON in the Navisworks shape is returned as parsed. BCF JSON is
        /// mapped onto the current viewpoint's camera, so fields that BCF does not carry keep the
        /// current view's values.
        /// </summary>
        public static AutodeskCommonCamera ToAutodeskCommonCamera(this string json)
        {
            try
            {
                var autodeskCommonCamera = JsonConvert.DeserializeObject<AutodeskCommonCamera>(json);

                return autodeskCommonCamera;
            }
            catch (JsonSerializationException)
            {
                // Only a JsonSerializationException, such as one for a missing Required.Always
                // property, reaches this fallback; text that is not valid JSON raises a different
                // exception and is not caught. The copied viewpoint supplies the default camera
                // and the aspect ratio used below.
                Viewpoint viewpoint = Application.ActiveDocument.CurrentViewpoint.CreateCopy();

                var defaultAutodeskCommonCamera = JsonConvert.DeserializeObject<AutodeskCommonCamera>(viewpoint.GetCamera());

                // Try convert from BCF
                var camera = JsonConvert.DeserializeObject<BcfGenericWrapper>(json);

                // The probe only tells which camera key is present, and when both are present the
                // orthogonal one is used. The JSON is then parsed again into the typed wrapper,
                // whose required fields must all be present.
                if (camera.OrthogonalCamera != null)
                {
                    var orthogonalCamera = JsonConvert.DeserializeObject<BcfOrthogonalCameraWrapper>(json);

                    defaultAutodeskCommonCamera.Position = orthogonalCamera.OrthogonalCamera.CameraViewPoint.ToArray();
                    defaultAutodeskCommonCamera.UpDirection = orthogonalCamera.OrthogonalCamera.CameraUpVector.ToArray();
                    defaultAutodeskCommonCamera.ViewDirection = orthogonalCamera.OrthogonalCamera.CameraDirection.ToArray();
                    defaultAutodeskCommonCamera.Projection = "Orthographic";
                    defaultAutodeskCommonCamera.TargetDistance = orthogonalCamera.OrthogonalCamera.TargetDistance;
                    defaultAutodeskCommonCamera.VerticalExtent = orthogonalCamera.OrthogonalCamera.VerticalExtent;

                    // With no unit, the BCF values are taken as they are. When the unit differs
                    // from the document's, position, target distance and vertical extent are each
                    // passed through UnitConverter.UnitConvert with the document unit and the
                    // camera unit. Direction vectors are left untouched.
                    if (orthogonalCamera.OrthogonalCamera.Unit != null)
                    {
                        var camUnit = UnitConverter.UnitFromAbbreviation(orthogonalCamera.OrthogonalCamera.Unit);
                        if (camUnit != Application.ActiveDocument.Units)
                        {
                            defaultAutodeskCommonCamera.Position[0] = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.Position[0], Application.ActiveDocument.Units, camUnit);
                            defaultAutodeskCommonCamera.Position[1] = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.Position[1], Application.ActiveDocument.Units, camUnit);
                            defaultAutodeskCommonCamera.Position[2] = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.Position[2], Application.ActiveDocument.Units, camUnit);
                            defaultAutodeskCommonCamera.TargetDistance = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.TargetDistance, Application.ActiveDocument.Units, camUnit);
                            defaultAutodeskCommonCamera.VerticalExtent = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.VerticalExtent, Application.ActiveDocument.Units, camUnit);
                        }
                    }

                    // Width follows from height and the current view's aspect ratio: a vertical
                    // extent of 10 at aspect 1.5 gives 15.
                    defaultAutodeskCommonCamera.HorizontalExtent = defaultAutodeskCommonCamera.VerticalExtent * viewpoint.AspectRatio;
                }
                else if (camera.PerspectiveCamera != null)
                {
                    var perspectiveCamera = JsonConvert.DeserializeObject<BcfPerspectiveCameraWrapper>(json);

                    // The BCF angle may be in degrees or radians, and SanifyFieldOfView always
                    // returns radians.
                    var fov = SanifyFieldOfView(perspectiveCamera.PerspectiveCamera.FieldOfView);

                    defaultAutodeskCommonCamera.Position = perspectiveCamera.PerspectiveCamera.CameraViewPoint.ToArray();
                    defaultAutodeskCommonCamera.UpDirection = perspectiveCamera.PerspectiveCamera.CameraUpVector.ToArray();
                    defaultAutodeskCommonCamera.ViewDirection = perspectiveCamera.PerspectiveCamera.CameraDirection.ToArray();
                    defaultAutodeskCommonCamera.Projection = "Perspective";
                    defaultAutodeskCommonCamera.TargetDistance = perspectiveCamera.PerspectiveCamera.TargetDistance;

                    // Same unit handling as the orthogonal branch, except the vertical extent,
                    // which is derived afterwards from the converted target distance.
                    if (perspectiveCamera.PerspectiveCamera.Unit != null)
                    {
                        var camUnit = UnitConverter.UnitFromAbbreviation(perspectiveCamera.PerspectiveCamera.Unit);
                        if (camUnit != Application.ActiveDocument.Units)
                        {
                            defaultAutodeskCommonCamera.Position[0] = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.Position[0], Application.ActiveDocument.Units, camUnit);
                            defaultAutodeskCommonCamera.Position[1] = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.Position[1], Application.ActiveDocument.Units, camUnit);
                            defaultAutodeskCommonCamera.Position[2] = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.Position[2], Application.ActiveDocument.Units, camUnit);
                            defaultAutodeskCommonCamera.TargetDistance = UnitConverter.UnitConvert(defaultAutodeskCommonCamera.TargetDistance, Application.ActiveDocument.Units, camUnit);
                        }
                    }

                    // Inverse of the field-of-view formula in ToBcfCamera. TargetDistance 10 and a
                    // field of view of π/2 give 2·10·tan(π/4) = 20.
                    defaultAutodeskCommonCamera.VerticalExtent = 2 * defaultAutodeskCommonCamera.TargetDistance * Math.Tan(fov / 2);
                    defaultAutodeskCommonCamera.HorizontalExtent = defaultAutodeskCommonCamera.VerticalExtent * viewpoint.AspectRatio;
                }
                else
                {
                    // JSON with neither camera key is rejected with a plain Exception.
                    throw new Exception("Camera type not supported");
                }

                return defaultAutodeskCommonCamera;
            }
        }

        /// <summary>
        /// Reports the unit named by a BCF camera. Returns true with Feet when the JSON parses but
        /// has neither camera key, which includes Navisworks-shaped JSON. Returns false when any
        /// step throws, such as for a camera object missing a required field.
        /// </summary>
        public static bool TryGetCameraUnits(string json, out Units cameraUnits)
        {
            cameraUnits = Units.Feet;
            try
            {
                var camera = JsonConvert.DeserializeObject<BcfGenericWrapper>(json);
                if (camera.OrthogonalCamera != null)
                {
                    var orthogonalCamera = JsonConvert.DeserializeObject<BcfOrthogonalCameraWrapper>(json);
                    cameraUnits = UnitConverter.UnitFromAbbreviation(orthogonalCamera.OrthogonalCamera.Unit);
                }
                else if (camera.PerspectiveCamera != null)
                {
                    var perspectiveCamera = JsonConvert.DeserializeObject<BcfPerspectiveCameraWrapper>(json);
                    cameraUnits = UnitConverter.UnitFromAbbreviation(perspectiveCamera.PerspectiveCamera.Unit);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Expects at least three elements, and the float scale is widened to double for each
        /// product.
        /// </summary>
        private static BcfCoordinate ToBcfCoordinate(double[] xyz, float scale) =>
            new BcfCoordinate
            {
                X = xyz[0] * scale,
                Y = xyz[1] * scale,
                Z = xyz[2] * scale
            };

        /// <summary>
        /// Returns a field of view in radians. Values below π are taken as radians and anything
        /// else as degrees, but both branches check the raw value against the same 0.0598 to 179.9
        /// range and fall back to 65 degrees. So 1.2 stays 1.2, 60 becomes about 1.047, and both
        /// 200 and 0.01 become 65 degrees, about 1.134.
        /// </summary>
        private static double SanifyFieldOfView(double fieldOfView)
        {
            const double minFieldOfView = 0.0598;
            const double maxFieldOfView = 179.9;

            if (fieldOfView < Math.PI)
            {
                if (fieldOfView >= minFieldOfView && fieldOfView <= maxFieldOfView)
                {
                    return fieldOfView;
                }
                else
                {
                    return ConvertDegreesToRadians(65);
                }
            }
            else
            {
                if (fieldOfView >= minFieldOfView && fieldOfView <= maxFieldOfView)
                {
                    return ConvertDegreesToRadians(fieldOfView);
                }
                else
                {
                    return ConvertDegreesToRadians(65);
                }
            }
        }

        public static double ConvertDegreesToRadians(double degrees)
        {
            double radians = (Math.PI / 180) * degrees;
            return radians;
        }

        /// <summary>
        /// Used by ToBcfCamera to write field_of_view in degrees: π/2 gives 90.
        /// </summary>
        public static double ConvertRadiansToDegrees(double radians)
        {
            double degrees = (180 / Math.PI) * radians;
            return degrees;
        }

        /// <summary>
        /// BCF perspective camera as serialized under perspective_camera. Every field except unit
        /// is required, so a camera without a unit still parses and leaves Unit null.
        /// </summary>
        private class BcfPerspectiveCamera
        {
            [JsonProperty("camera_view_point", Required = Required.Always)]
            public BcfCoordinate CameraViewPoint { get; set; }

            [JsonProperty("camera_direction", Required = Required.Always)]
            public BcfCoordinate CameraDirection { get; set; }

            [JsonProperty("camera_up_vector", Required = Required.Always)]
            public BcfCoordinate CameraUpVector { get; set; }

            [JsonProperty("field_of_view", Required = Required.Always)]
            public double FieldOfView { get; set; }

            [JsonProperty("target_distance", Required = Required.Always)]
            public double TargetDistance { get; set; }

            [JsonProperty("unit", Required = Required.Default)]
            public string Unit { get; set; }

        }

        /// <summary>
        /// BCF orthogonal camera under orthogonal_camera, with the same rule that only unit may be
        /// missing.
        /// </summary>
        private class BcfOrthogonalCamera
        {
            [JsonProperty("camera_view_point", Required = Required.Always)]
            public BcfCoordinate CameraViewPoint { get; set; }

            [JsonProperty("camera_direction", Required = Required.Always)]
            public BcfCoordinate CameraDirection { get; set; }

            [JsonProperty("camera_up_vector", Required = Required.Always)]
            public BcfCoordinate CameraUpVector { get; set; }

            [JsonProperty("view_to_world_scale", Required = Required.Always)]
            public double ViewToWorldScale { get; set; }

            [JsonProperty("target_distance", Required = Required.Always)]
            public double TargetDistance { get; set; }

            [JsonProperty("vertical_extent", Required = Required.Always)]
            public double VerticalExtent { get; set; }

            [JsonProperty("unit", Required = Required.Default)]
            public string Unit { get; set; }

        }

        /// <summary>
        /// Untyped probe: both properties are optional objects, so any JSON object parses, and the
        /// non-null property tells which camera kind is present.
        /// </summary>
        private class BcfGenericWrapper
        {
            [JsonProperty("perspective_camera")]
            public object PerspectiveCamera { get; set; }

            [JsonProperty("orthogonal_camera")]
            public object OrthogonalCamera { get; set; }
        }

        /// <summary>
        /// Requiring the key makes parsing fail when the perspective_camera object is absent.
        /// </summary>
        private class BcfPerspectiveCameraWrapper
        {
            [JsonProperty("perspective_camera", Required = Required.Always)]
            public BcfPerspectiveCamera PerspectiveCamera { get; set; }
        }

        private class BcfOrthogonalCameraWrapper
        {
            [JsonProperty("orthogonal_camera", Required = Required.Always)]
            public BcfOrthogonalCamera OrthogonalCamera { get; set; }
        }

        /// <summary>
        /// x, y and z are not marked required, so a missing component reads as 0.
        /// </summary>
        private class BcfCoordinate
        {
            [JsonProperty("x")]
            public double X { get; set; }
            [JsonProperty("y")]
            public double Y { get; set; }
            [JsonProperty("z")]
            public double Z { get; set; }

            /// <summary>
            /// Returns a new array on each call, so the later in-place edits of Position in
            /// ToAutodeskCommonCamera do not touch the parsed BCF object.
            /// </summary>
            public double[] ToArray()
            {
                return new double[] { X, Y, Z };
            }
        }
    }
}
