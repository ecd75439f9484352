using System.Linq;

namespace Quarivel.Shared.Helpers
{
    public static class ServiceHelper
    {
        /// <summary>
        /// The product name with only its letters and digits, as a service (and pipe endpoint) name:
        /// "Veldalin Extracts" gives "VeldalinExtracts".
        /// </summary>
        public static string GetSanitizedName(string product) => new string(product.Where(char.IsLetterOrDigit).ToArray());
    }
}
