/*
 * Brings a clash result, found by its guid, into view in the Clash Detective pane. ActivateClash
 * loads and shows the pane, switches to the Results tab and resolves the clash through the pane's
 * TestsVM service. It then makes the clash's parent test current, replaces the current issue with
 * the clash, and either loads its saved viewpoint or focuses the view on it. Pane internals are
 * reached through ClashDockPane.Resolve and a non-public method called by reflection. Exceptions
 * are caught and turned into false rather than thrown to the caller.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Clash;
using System;
using System.Reflection;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    internal static class ClashDetective
    {
        public static bool ActivateClash(Guid guid)
        {
            if (!ActivateClashDetective() || !ActivateResultsTab()) return false;

            try
            {
                var testsVm = ClashDockPane.Resolve<TestsVM>();
                var clash = testsVm.Service.ResolveGuid(guid) as IClashResult;
                if (clash != null)
                {
                    // The clash may sit inside a group, so parents are walked up to the owning
                    // ClashTest, and finding none returns false.
                    var test = GetClashTestFromClash((SavedItem)clash);
                    if (test == null) return false;

                    var testVm = testsVm.Service.Tests.FindTestVmFromTest(test);
                    var uiService = ClashDockPane.Resolve<UIService>();
                    uiService.CurrentTest = testVm;
                    // The previous current issue is cleared before the new one is set, and the
                    // saved item this returns is not used here.
                    DeselectAnySelectedClashes();
                    if (!TrySelectClash(clash)) return false;
                    // With a saved viewpoint, the result of loading it is returned. Otherwise the
                    // view is focused and the call reports success.
                    if (clash.HasSavedViewpoint) return testsVm.Service.LoadCurrentResultView();
                    testsVm.Service.FocusOnCurrentClash();
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        private static bool ActivateClashDetective()
        {
            try
            {
                // Returns true whenever no exception occurs, even if the loaded plugin is not a
                // DockPanePlugin and no pane is activated.
                var plugin = Application.Plugins.FindPlugin("ClashDockPane.Navisworks");
                (plugin.TryLoadPlugin() as DockPanePlugin)?.ActivatePane();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool ActivateResultsTab()
        {
            try
            {
                var windowVm = ClashDockPane.Resolve<ClashWindowVM>();
                // SetActiveTab is non-public, so it is called by reflection. If it cannot be
                // found, GetMethod yields null, Invoke throws, and the catch turns that into
                // false.
                typeof(ClashWindowVM).GetMethod("SetActiveTab", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(windowVm, new object[] { typeof(ResultsTab) });
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static SavedItem DeselectAnySelectedClashes()
        {
            var liveClash = LcClCurrentIssue.GetInstance(LcOpState.GetActiveInstance());
            var savedItem = liveClash.GetCurrentIssueAsSavedItem();
            liveClash.ClearCurrentIssue();
            return savedItem;
        }

        private static ClashTest GetClashTestFromClash(SavedItem result)
        {
            if (result is ClashTest test) return test;
            return result.Parent == null ? null : GetClashTestFromClash(result.Parent);
        }

        private static bool TrySelectClash(IClashResult clash)
        {
            try
            {
                var currentClash = LcClCurrentIssue.GetInstance(LcOpState.GetActiveInstance());
                if (clash != null)
                {
                    currentClash.SetCurrentIssueFromSavedItem((SavedItem)clash);
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }
    }
}
