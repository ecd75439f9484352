/*
 * Keeps one process-wide, lazily created table of named boolean flags; the constructor seeds
 * "bim-tool-enabled" as false, and OnShowFeature sets any flag by name.
 */
using System;
using System.Collections.Generic;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    public sealed class FeatureFlag
    {

        private FeatureFlag()
        {
            FeatureFlags["bim-tool-enabled"] = false;
        }

        private static readonly Lazy<FeatureFlag> Lazy = new Lazy<FeatureFlag>(() => new FeatureFlag());

        public static FeatureFlag Instance => Lazy.Value;


        public Dictionary<string, bool> FeatureFlags = new Dictionary<string, bool>();

        public void OnShowFeature(bool show, string flag)
        {
            // The indexer adds an unknown flag or overwrites a known one.
            FeatureFlags[flag] = show;
        }
    }
}
