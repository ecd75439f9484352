using System.Collections.Generic;

namespace Quarivel.Shared.Helpers
{
    public interface IRegistryHelper
    {
        /// <summary>
        /// Creates the key when missing and writes each value: an int as a DWORD, anything else as a string.
        /// </summary>
        void SetValues(string keyPath, IDictionary<string, object> values);
    }
}
