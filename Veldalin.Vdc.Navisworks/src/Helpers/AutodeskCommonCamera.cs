/*
 * Holds the Navisworks camera description read from and written to JSON with Newtonsoft.Json, in
 * the shape returned by Viewpoint.GetCamera and used by CameraConverter. Every property carries
 * Required.Always, so deserializing JSON that lacks any of them, or holds null for one, throws
 * JsonSerializationException. CameraConverter.ToAutodeskCommonCamera relies on that exception to
 * decide that the input is BCF instead.
 */
using Newtonsoft.Json;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public class AutodeskCommonCamera
    {
        [JsonProperty(Required = Required.Always)]
        public double ApertureDiameter { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double FarDistance { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string FarDistanceType { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double HorizontalExtent { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double HorizontalScale { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string ImageFit { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double NearDistance { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string NearDistanceType { get; set; }

        /// <summary>
        /// Read as an x, y, z triple: CameraConverter indexes elements 0 to 2 directly and scales
        /// them by a unit factor, so fewer than three elements fail there.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public double[] Position { get; set; }

        /// <summary>
        /// CameraConverter compares this to the exact string "Perspective", and any other value is
        /// handled as an orthogonal camera.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Projection { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double UpOffset { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double RightOffset { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double ShutterSpeed { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double TargetDistance { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Type { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double UnitsToMetersScaleFactor { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double[] UpDirection { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Version { get; set; }

        /// <summary>
        /// Paired with TargetDistance to derive a perspective field of view as
        /// 2·atan(VerticalExtent / (2·TargetDistance)). For VerticalExtent 2 and TargetDistance 1
        /// that gives 90 degrees.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public double VerticalExtent { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double[] ViewDirection { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double[] WorldUpDirection { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double[] WorldFrontDirection { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double[] WorldRightDirection { get; set; }
    }
}
