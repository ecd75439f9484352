/*
 * Maps the "tools" array of per-tool permissions.
 */
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class PermissionManifest
    {
        [JsonProperty("tools")]
        public ToolPermission[] Tools { get; set; }
    }
}
