using Veldalin.Vdc.Utilities.ConfigurableFieldSets.FieldSets;
using System;
using System.Threading.Tasks;

namespace Veldalin.Vdc.Navisworks.Helpers {
    /// <summary>
    /// Allows access to the Configurable Field Sets for Coordination Issues.
    /// </summary>
    public interface IConfigurableFieldSetsManager {
        /// <summary>
        /// Raised when a new Configurable Field Set list has been set.
        /// </summary>
        event EventHandler ConfigurableFieldSetsChanged;

        /// <summary>
        /// Fetch the current Configurable Field Sets for the current project.
        /// </summary>
        Task LoadConfigurableFieldSetsAsync(long companyId, long projectId);

        /// <summary>
        /// Finds the Configurable Field Set with the specified category.
        /// </summary>
        T GetFieldSet<T>(string category = null) where T : FieldSet;

        /// <summary>
        /// Finds the Configurable Field Set with the specified category or returns null.
        /// </summary>
        T GetFieldSetOrDefault<T>(string category = null) where T : FieldSet;
    }
}
