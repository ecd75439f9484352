using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Veldalin.Vdc.Utilities.Logging;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// An IDisposable to apply a workaround which enables exporting renderable views materials.
    ///
    /// For renderable views of models, the hex-encoded material properties in the API differ from the material properties shown in the UI.
    ///
    /// Per documentation, these are parsed with the following behaviors:
    /// - InvalidOperationException is thrown if calling ModelItem.Geometry.PermanentColor if not overridden or no clash test results.
    /// - -1 is returned if calling ModelItem.Geometry.PermanentTransparency if not overridden or no clash test results.
    /// - -1 is returned if calling ModelItem.Geometry.PermanentShininess if not overridden or no clash test results.
    ///
    /// The workaround applies the saves viewpoint's permanent materials using ModelItem.Geometry, and then removes the overrides.
    /// </summary>
    public sealed class NwdColorWorkaround : IDisposable
    {
        #region Fields

        private readonly IAnalyticsHelper _analyticsHelper;
        private readonly long _companyId;
        private readonly Document _document;

        private readonly Dictionary<Color, ModelItemCollection> _originalPermanentColors;
        private readonly Dictionary<double?, ModelItemCollection> _originalPermanentTransparencies;
        private readonly ModelItemCollection _itemsWithoutPermanentColor = new ModelItemCollection();

        /// <summary>
        /// Created by Start and removed again on Dispose; null if Start failed before creating it.
        /// </summary>
        private SavedViewpoint _temporaryViewpoint;
        private Selection _originalSelection;

        private bool _disposed;
        /// <summary>
        /// Set only after the transaction commits; Dispose still restores what Start changed when
        /// it failed part way.
        /// </summary>
        private bool _workaroundApplied;

        #endregion Fields

        #region Constructors

        /// <inheritdoc />
        public NwdColorWorkaround(Document document, long companyId, IAnalyticsHelper analyticsHelper)
        {
            _analyticsHelper = analyticsHelper;
            _companyId = companyId;
            _document = document;

            _originalPermanentColors = new Dictionary<Color, ModelItemCollection>();
            _originalPermanentTransparencies = new Dictionary<double?, ModelItemCollection>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Call once; results are captured in instance dictionaries that Dispose replays. Failures
        /// are logged and swallowed, and the instance is still returned.
        /// </summary>
        public NwdColorWorkaround Start()
        {
            // Undo is disabled only if it was enabled on entry, and re-enabled in the finally
            // block only in that case, so a caller's own disabled state is left untouched.
            var undo = _document.IsUndoDisabled;
            if (!undo)
            {
                _document.StartDisableUndo();
            }

            try
            {
                using var tx = _document.BeginTransaction("Apply NWD Color Workaround");

                _originalSelection = _document.CurrentSelection.ToSelection();

                var stopwatch = new Stopwatch();
                stopwatch.Start();

                // In-memory saved viewpoint. It's safe to use ApplyMaterialOverrides.
                _temporaryViewpoint = CreateSavedViewpointFromCurrentView("bake", true, true);

                // Without material overrides nothing is changed, but the workaround still counts
                // as applied so Dispose removes the temporary viewpoint.
                if (_temporaryViewpoint.GetAppearanceOverrides()?.MaterialOverrides is { } overrides)
                {
                    // Grouping together 'material' (color and transparency) overrides should help performance.
                    // Setting a selection first may also provide a performance improvement.

                    var toOverrideColors = new Dictionary<Color, ModelItemCollection>();
                    var toOverrideTransparency = new Dictionary<double, ModelItemCollection>();

                    // One item per InstanceGuid, so the selection and the lookup below get no
                    // duplicate keys; ToDictionary would throw on a repeated guid.
                    var allItems = overrides
                        .Select(x => x.Item)
                        .GroupBy(x => x.InstanceGuid)
                        .Select(x => x.First())
                        .ToList();

                    // Changing the selection initially will help performance with large models.
                    _document.CurrentSelection.CopyFrom(allItems);

                    // Create geometry lookup. The selection changes don't affect the interoperability collections.
                    var geometriesByInstanceId = _document.CurrentSelection.SelectedItems.ToDictionary(item => item.InstanceGuid, item => item.FindFirstGeometry());

                    foreach (var modelItemOverride in overrides)
                    {
                        // itemGeometry stays null when an item has no entry, which records a null
                        // original so Dispose resets its materials.
                        geometriesByInstanceId.TryGetValue(modelItemOverride.Item.InstanceGuid, out var itemGeometry);

                        if (modelItemOverride.Color != null)
                        {
                            AddItemToGroup(toOverrideColors, modelItemOverride.Color, modelItemOverride.Item);
                            // The original is recorded per override entry, so an item listed twice
                            // is added twice to its group.
                            var originalColor = GetPermanentColorOrNull(itemGeometry);
                            if (originalColor == null)
                            {
                                _itemsWithoutPermanentColor.Add(modelItemOverride.Item);
                            }
                            else
                            {
                                AddItemToGroup(_originalPermanentColors, originalColor, modelItemOverride.Item);
                            }
                        }

                        if (modelItemOverride.Transparency != null)
                        {
                            AddItemToGroup(toOverrideTransparency, modelItemOverride.Transparency.Value, modelItemOverride.Item);
                            // A missing or negative original transparency marks an item with no
                            // permanent override; it is recorded as -1 and reset on Dispose.
                            AddItemToGroup(_originalPermanentTransparencies, itemGeometry?.PermanentTransparency ?? -1,
                                modelItemOverride.Item);
                        }
                    }

                    // One API call per distinct colour or transparency value instead of one per
                    // item.
                    foreach (var kvpTuple in toOverrideColors)
                    {
                        _document.Models.OverridePermanentColor(kvpTuple.Value, kvpTuple.Key);
                    }

                    foreach (var kvpTuple in toOverrideTransparency)
                    {
                        _document.Models.OverridePermanentTransparency(kvpTuple.Value, kvpTuple.Key);
                    }
                }

                tx.Commit();

                _workaroundApplied = true;

                stopwatch.Stop();

                _analyticsHelper.TrackEventAsync(_companyId, "ux.windows.vdc.nwd_color_override_workaround",
                    new Dictionary<string, object> { { "duration_ms", stopwatch.ElapsedMilliseconds } });
            }
            catch (Exception e)
            {
                LogHelper.Log.Error(e, "Failed to apply workaround to maintain color overrides in exported NWDs");
            }
            finally
            {
                if (!undo && _document.IsUndoDisabled)
                {
                    _document.EndDisableUndo();
                }
            }

            return this;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            if (!_workaroundApplied && _originalSelection == null)
            {
                return;
            }

            // Same undo-state guard as in Start.
            var undo = _document.IsUndoDisabled;
            if (!undo)
            {
                _document.StartDisableUndo();
            }

            try
            {
                using var tx = _document.BeginTransaction("Undo NWD Color Workaround");

                if (_itemsWithoutPermanentColor.Count > 0)
                {
                    _document.Models.ResetPermanentMaterials(_itemsWithoutPermanentColor);
                }

                foreach (var kvpTuple in _originalPermanentColors)
                {
                    // A null key means the item had no permanent colour before, so its materials
                    // are reset rather than overridden.
                    if (kvpTuple.Key == null)
                    {
                        _document.Models.ResetPermanentMaterials(kvpTuple.Value);
                        continue;
                    }

                    _document.Models.OverridePermanentColor(kvpTuple.Value, kvpTuple.Key);
                }

                foreach (var kvpTuple in _originalPermanentTransparencies)
                {
                    // Resetting materials here also clears colour, so an item reset in either loop
                    // loses both overrides.
                    if (!kvpTuple.Key.HasValue || kvpTuple.Key.Value < 0)
                    {
                        _document.Models.ResetPermanentMaterials(kvpTuple.Value);
                        continue;
                    }

                    _document.Models.OverridePermanentTransparency(kvpTuple.Value, kvpTuple.Key.Value);
                }

                if (_temporaryViewpoint != null)
                {
                    // Made current before removal, following the same order used to create it.
                    _document.SavedViewpoints.CurrentSavedViewpoint = _temporaryViewpoint;
                    _document.SavedViewpoints.Remove(_temporaryViewpoint);
                }

                _document.CurrentSelection.CopyFrom(_originalSelection);

                tx.Commit();
            }
            catch (Exception e)
            {
                LogHelper.Log.Error(e, "Failed to undo workaround to maintain color overrides in exported NWDs");
            }
            finally
            {
                if (!undo && _document.IsUndoDisabled)
                {
                    _document.EndDisableUndo();
                }

                // Set in finally so a failed undo is never retried by a second Dispose.
                _disposed = true;
            }
        }

        private static Color GetPermanentColorOrNull(ModelGeometry geometry)
        {
            if (geometry == null)
            {
                return null;
            }

            try
            {
                return geometry.PermanentColor;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private void AddItemToGroup<TKey>(IDictionary<TKey, ModelItemCollection> dictionary, TKey key, ModelItem item)
        {
            // Groups items by key; with a null key this throws, because Dictionary forbids null
            // keys.
            if (!dictionary.TryGetValue(key, out var items))
            {
                items = new ModelItemCollection();
                dictionary[key] = items;
            }

            // Note: It is not significantly more performant to avoid a Contains check here
            items.Add(item);
        }

        private SavedViewpoint CreateSavedViewpointFromCurrentView(string displayName, bool preserveHiddenItemState, bool preserveItemColorOverrides)
        {
            // The COM API is used because it can set ApplyHideAttribs and ApplyMaterialAttribs on
            // a saved view.
            var savedViews = ComApiBridge.State.SavedViews();
            var viewpoint = (InwOpView)ComApiBridge.State.ObjectFactory(nwEObjectType.eObjectType_nwOpView);
            viewpoint.anonview = ComApiBridge.ToInwOpAnonView(_document.ActiveView.CreateViewpointCopy());
            viewpoint.name = displayName;
            viewpoint.ApplyHideAttribs = preserveHiddenItemState;
            viewpoint.ApplyMaterialAttribs = preserveItemColorOverrides;
            // Inserted at index 1 in the COM collection, which the code then reads back as the
            // first item of the managed SavedViewpoints collection.
            savedViews.Insert(1, viewpoint);

            return (SavedViewpoint)_document.SavedViewpoints.Value.First();
        }

        #endregion Methods
    }
}
