using System;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities.Diagnostics;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Exceptions;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Models;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Vdc.Navisworks.Integration;

namespace Veldalin.Vdc.Navisworks
{
    /// <summary>
    ///     The Event Watcher plugin.
    /// </summary>
    [Plugin("Veldalin.Vdc.Navisworks.EventWatcher", "PRCR")]
    public class VeldalinEventWatcherPlugin : EventWatcherPlugin
    {
        #region Protected Methods

        /// <summary>
        /// Flag setup must finish before the ribbon asks CanExecuteCommand, which reads flags.
        /// </summary>
        public override void OnLoaded()
        {
            try
            {
                // Initialize the LdFlagsManager
                // We cannot wait asynchronously because we are in dll initialization and a deadlock can occur
                LdFlagsManagerExtensions.Initialize(LdFlagsManager.Instance).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // A failed flag setup is logged and not rethrown, so the plugin still loads with
                // whatever flags GetFlag then returns.
                LogHelper.Log.Error(ex, "Failed to initialize LdFlagsManager");
            }
        }

        public override void OnUnloading()
        {
            // Reset the flags so they are not cached between NWF Loads
            LdFlagsManager.Instance.ClearFlags();
        }

        #endregion Protected Methods
    }
}
