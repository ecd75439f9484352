using System.IO;
using Newtonsoft.Json;

namespace Quarivel.Shared.Models
{
    /// <summary>
    /// The CONFIG file shipped beside the installer and copied into the install directory:
    /// {"Company": "...", "Product": "...", "AppName": "..."}.
    /// </summary>
    public class Config
    {
        public string Company { get; set; }

        public string Product { get; set; }

        public string AppName { get; set; }

        public static Config FromJsonFile(string filePath) => JsonConvert.DeserializeObject<Config>(File.ReadAllText(filePath));
    }
}
