using System;

namespace Veldalin.Vdc.Navisworks.Attributes
{
    /// <summary>
    /// Allows the property to observe lazy loader populated values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ObservesLazyLoaderPropertyAttribute : Attribute
    {
    }
}
