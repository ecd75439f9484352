/*
 * Tells whether any public property of an object differs from its default: null for reference
 * types, a new zeroed instance for value types.
 */
using System;
using System.Reflection;

public static class PocoExtensions
{
    public static bool HasNonDefaultValue<T>(this T poco) where T : class
    {
        if (poco == null)
        {
            throw new ArgumentNullException(nameof(poco));
        }

        // Uses the static type T, so properties only on a derived type are skipped.
        var properties = typeof(T).GetProperties();
        foreach (var property in properties)
        {
            var value = property.GetValue(poco);
            var defaultValue = property.PropertyType.IsValueType 
						? Activator.CreateInstance(property.PropertyType) 
						: null;

            if (!Equals(value, defaultValue))
            {
                return true;
            }
        }

        return false;
    }
}
