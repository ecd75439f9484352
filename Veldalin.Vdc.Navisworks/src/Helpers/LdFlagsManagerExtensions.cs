/*
 * Lets an LdFlagsManager be initialized with a new LaunchDarklyMediator and a fallback table that
 * sets four named flags to true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities.Helpers;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public static class LdFlagsManagerExtensions
    {
        #region Methods

        public static async Task Initialize(this LdFlagsManager manager)
        {
            var mediator = new LaunchDarklyMediator();
            // ConfigureAwait(false) lets the rest of the call resume off the caller's
            // synchronization context.
            await manager.Initialize(mediator, _defaults).ConfigureAwait(false);
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// These values are handed to the manager as defaults, with each flag true.
        /// </summary>
        private static readonly Dictionary<string, bool> _defaults = new()
        {
            { ShowModelPublishing, true },
            { ShowSettings, true },
            { ShowCoordinationIssues, true },
            { ShowArchiveNwd, true }
        };

        #endregion Fields

        // These values are version agnostic and must match the names used in LD
        public const string ShowModelPublishing = "show-model-publishing";
        public const string ShowSettings = "show-settings";
        public const string ShowCoordinationIssues = "show-coordination-issues";
        public const string ShowArchiveNwd = "show-archive-nwd";
    }
}
