/*
 * Resource dictionary class whose constructor adds no code of its own.
 */
using System.Windows;

namespace Veldalin.Vdc.Utilities.Templates
{
    public class ToggleChevron : ResourceDictionary
    {
        public ToggleChevron()
        {
        }
    }
}
