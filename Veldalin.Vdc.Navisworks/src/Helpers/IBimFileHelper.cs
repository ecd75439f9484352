using Veldalin.Vdc.Utilities;
using System;

namespace Veldalin.Vdc.Navisworks.Helpers {
    /// <summary>
    /// Implement to get BIM File and Revision information.
    /// </summary>
    public interface IBimFileHelper : ISubscriber {
        /// <summary>
        /// Get a BIM File.
        /// </summary>
        void GetBimFile(Guid fileGuid, string fileName);
    }
}
