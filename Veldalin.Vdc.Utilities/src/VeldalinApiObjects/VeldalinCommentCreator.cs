using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// A slimmer user shape nested in a comment. Unlike VeldalinUser, it has no company.
    /// </summary>
    public class VeldalinCommentCreator
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
