/*
 * Drives a pane where the user picks saved viewpoints of the active Navisworks document from a
 * folder tree, with search, expand/collapse and cascading checkboxes. A navigation notification
 * records the pane to return to and clears the flags, and the pane-change notification rebuilds
 * the tree from the document while keeping earlier flags and subscribes to saved-viewpoint changes
 * only while this pane is shown. All items sit in one flat list, filtered by IsVisible, with a
 * Guid lookup and a parent-to-children map giving the tree shape. Every flag change is followed by
 * a Refresh because the plain list raises no change events. Add sends the whole item list back,
 * while Cancel sends null.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Models;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    public class AddViewpointsViewModel : BaseViewModel, IModelViewChange, ISubscriber, IViewChangePublishPane
    {
        /// <summary>
        /// Default WPF view over the flat list, showing only items whose IsVisible is true; nesting
        /// exists only through the ParentGuid and child maps.
        /// </summary>
        public ICollectionView ViewpointsView { get; }
        public RelayCommand AddViewpointsClick { get; }
        public RelayCommand ArrowClick { get; }
        public RelayCommand CancelClick { get; }
        public RelayCommand CheckboxClick { get; }
        public RelayCommand ClearClick { get; }
        public RelayCommand RowClick { get; }

        /// <summary>
        /// Flat list of every non-deleted item, groups and viewpoints alike, in the order the
        /// saved-viewpoint helper returns them; it backs ViewpointsView.
        /// </summary>
        private readonly List<ViewpointItemModel> _viewpoints = new List<ViewpointItemModel>();
        /// <summary>
        /// Maps a group's Guid to its direct children's Guids; an item with no key here has no
        /// children, which the child walkers check with ContainsKey.
        /// </summary>
        private readonly Dictionary<Guid, List<Guid>> _childGuids = new Dictionary<Guid, List<Guid>>();
        /// <summary>
        /// Guid lookup over the same items as _viewpoints, used for parent and child access; Add
        /// throws on a duplicate Guid.
        /// </summary>
        private readonly Dictionary<Guid, ViewpointItemModel> _viewpointItems = new Dictionary<Guid, ViewpointItemModel>();
        /// <summary>
        /// Kept as the set of checked non-group items by UpdateCheckedItemsCollection; the selected
        /// count is computed from _viewpointItems instead.
        /// </summary>
        private readonly List<ViewpointItemModel> _checkedViewpoints = new List<ViewpointItemModel>();
        /// <summary>
        /// One footer message instance reused for every add and remove of the over-limit error, so
        /// removal matches what was added.
        /// </summary>
        private readonly FooterItemViewModel _maxViewpointsError;
        /// <summary>
        /// Pane recorded on arrival, published again on Add and Cancel to navigate back.
        /// </summary>
        private PublishPaneView _navigatedFromView;
        private bool _addViewpointButtonEnabled;
        private string _searchTerm = string.Empty;
        private bool _showNoResultsFound;
        private int _viewpointsSelectedCount;

        public bool AddViewpointButtonEnabled
        {
            get => _addViewpointButtonEnabled;

            set => SetField(ref _addViewpointButtonEnabled, value);
        }

        public bool ShowNoResultsFound
        {
            get => _showNoResultsFound;

            set => SetField(ref _showNoResultsFound, value);
        }

        public int ViewpointsSelectedCount
        {
            get => _viewpointsSelectedCount;

            set => SetField(ref _viewpointsSelectedCount, value);
        }

        public string SearchTerm
        {
            get
            {
                return _searchTerm;
            }

            set
            {
                // Only a real change triggers OnSearch, so assigning the same term does not
                // refilter.
                if (_searchTerm != value)
                {
                    SetField(ref _searchTerm, value);
                    OnSearch();
                }
            }
        }

        public AddViewpointsViewModel(
            ILazyLoader lazyLoader,
            IVeldalinLogger logger
        ) : base(lazyLoader, logger)
        {
            AddViewpointsClick = new RelayCommand((_) =>
            {
                OnAddViewpointsClick();
            });

            ArrowClick = new RelayCommand((param) =>
            {
                OnArrowClick((ViewpointItemModel)param);
            });

            CancelClick = new RelayCommand((_) =>
            {
                OnCancelClick();
            });

            CheckboxClick = new RelayCommand((param) =>
            {
                OnCheckboxClick((ViewpointItemModel)param);
            });

            ClearClick = new RelayCommand((_) =>
            {
                OnClearClick();
            });

            RowClick = new RelayCommand((param) =>
            {
                OnRowClick((ViewpointItemModel)param);
            });

            // Wraps the list without copying it, so items added or flags changed later show only
            // after Refresh.
            ViewpointsView = CollectionViewSource.GetDefaultView(_viewpoints);
            ViewpointsView.Filter = (item) =>
            {
                ViewpointItemModel vpItem = (ViewpointItemModel)item;
                return vpItem.IsVisible;
            };

            _maxViewpointsError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = string.Empty,
            };
        }

        /// <summary>
        /// Ignores navigation to any other pane; on arrival it remembers the origin and clears the
        /// checked, expanded and search state of the current items.
        /// </summary>
        public void ModelViewChange(ModelViewChangeEventData modelViewChangeEventData)
        {
            if (modelViewChangeEventData.NavigatingTo != PublishPaneView.AddViewpoint)
            {
                return;
            }

            _navigatedFromView = modelViewChangeEventData.NavigatingFrom;
            SetInitialState();
        }

        public void ViewChangePublishPane(PublishPaneView paneView)
        {
            if (paneView.Equals(PublishPaneView.AddViewpoint))
            {
                // Detaching before attaching keeps at most one subscription however often this
                // pane is shown, since removing an absent handler does nothing.
                Application.ActiveDocument.SavedViewpoints.Changed -= SavedViewpointChanged;

                BuildTree();
                ViewpointsView.Refresh();

                Application.ActiveDocument.SavedViewpoints.Changed += SavedViewpointChanged;
            }
            else
            {
                // While another pane is shown, document changes do not rebuild the tree; the next
                // visit rebuilds it anyway.
                Application.ActiveDocument.SavedViewpoints.Changed -= SavedViewpointChanged;
            }
        }

        private void OnAddViewpointsClick()
        {
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView);
            // Sends every item, checked or not, as an array snapshot, so the receiver reads
            // IsChecked to know what was picked.
            PubSub.Instance.Publish(Notification.AddViewpoints, _viewpoints.ToArray());
        }

        private void OnArrowClick(ViewpointItemModel item)
        {
            item.IsExpanded = !item.IsExpanded;

            UpdateChildrenExpandedState(item, item.IsExpanded);
            ViewpointsView.Refresh();
        }

        private void OnCancelClick()
        {
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _maxViewpointsError);
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView);
            // Null on AddViewpoints signals that nothing was chosen; the error footer is cleared
            // first so it does not stay on the pane being returned to.
            PubSub.Instance.Publish(Notification.AddViewpoints, a: null);
        }

        /// <summary>
        /// Expects item.IsChecked to already hold the new value. Ancestors are recomputed from
        /// their children, then descendants follow the item, then the count is redone.
        /// </summary>
        private void OnCheckboxClick(ViewpointItemModel item)
        {
            UpdateParentsCheckedState(item);
            UpdateChildrenCheckedState(item);
            UpdateViewpointsSelectedCount();
            ViewpointsView.Refresh();
        }

        private void OnClearClick()
        {
            SearchTerm = string.Empty;
        }

        private void OnRowClick(ViewpointItemModel item)
        {
            // A row click toggles the flag itself and then runs the same cascade as the checkbox.
            item.IsChecked = !item.IsChecked;
            OnCheckboxClick(item);
            ViewpointsView.Refresh();
        }

        private void OnSearch()
        {
            // Case-insensitive substring match; an empty term matches every title, so clearing the
            // search shows all items.
            string term = SearchTerm.ToLower();

            foreach (ViewpointItemModel viewpoint in _viewpoints)
            {
                bool isVisible = viewpoint.Title.ToLower().Contains(term);

                viewpoint.IsVisible = isVisible;

                if (viewpoint.IsVisible)
                {
                    // A match makes all its ancestors visible so it can be reached in the tree.
                    UpdateParentsVisibleState(viewpoint);
                }
            }

            // The no-results message shows only when items exist and none match, not for an empty
            // document.
            ShowNoResultsFound = _viewpoints.Count > 0 && !_viewpoints.Exists((vp) => vp.IsVisible);

            ViewpointsView.Refresh();
        }

        private void BuildTree()
        {
            // Flags are captured by Guid before Reset because the helper returns new item objects;
            // these sets carry checked, expanded and visible state across the rebuild.
            HashSet<Guid> checkedGuids = _viewpoints.Where((x) => x.IsChecked).Select((x) => x.Guid).ToHashSet();
            HashSet<Guid> expandedGuids = _viewpoints.Where((x) => x.IsExpanded).Select((x) => x.Guid).ToHashSet();
            HashSet<Guid> visibleGuids = _viewpoints.Where((x) => x.IsVisible).Select((x) => x.Guid).ToHashSet();

            Reset();

            // Restored flags are only ever set to true; an item missing from the old list keeps
            // whatever the helper gave it.
            foreach (ViewpointItemModel vpItem in SavedViewpoints.GetSavedViewpoints(true))
            {
                if (checkedGuids.Contains(vpItem.Guid))
                {
                    vpItem.IsChecked = true;
                }

                if (expandedGuids.Contains(vpItem.Guid))
                {
                    vpItem.IsExpanded = true;
                }

                if (visibleGuids.Contains(vpItem.Guid))
                {
                    vpItem.IsVisible = true;
                }

                // Deleted items get their flags but are left out of both the list and the lookup,
                // so they are neither shown nor reachable by Guid.
                if (vpItem.IsDeleted == false)
                {
                    _viewpoints.Add(vpItem);
                    _viewpointItems.Add(vpItem.Guid, vpItem);
                }
            }

            // Walks backwards so that, when children follow their parents, a parent updated here
            // passes the flag to its own parent when reached later. A visible child also expands
            // its parent so the child can be seen.
            for (int i = _viewpoints.Count - 1; i >= 0; i--)
            {
                ViewpointItemModel vp = _viewpoints[i];

                if (vp.ParentGuid != Guid.Empty && _viewpointItems.TryGetValue(vp.ParentGuid, out ViewpointItemModel parentItem))
                {
                    if (vp.IsExpanded)
                    {
                        parentItem.IsExpanded = true;
                    }

                    if (vp.IsVisible)
                    {
                        parentItem.IsExpanded = true;
                        parentItem.IsVisible = true;
                    }
                }
            }

            // Every child directly under an expanded group is made visible so an open folder never
            // appears empty.
            foreach (var folder in _viewpoints.Where((v) => v.IsGroup && v.IsExpanded).ToList())
            {
                foreach (var vp in _viewpoints.Where((x) => x.ParentGuid == folder.Guid))
                {
                    vp.IsVisible = true;
                }
            }

            foreach (var item in SavedViewpoints.GetChildGuids())
            {
                _childGuids.Add(item.Key, item.Value);
            }

            // Only top-tier groups start the walk; UpdateEmptyGroup recurses into nested groups
            // itself.
            foreach (var item in _viewpointItems)
            {
                if (item.Value.IsGroup && item.Value.Tier == 0)
                {
                    UpdateEmptyGroup(item.Key);
                }
            }

            UpdateViewpointsSelectedCount();
        }

        private void Reset()
        {
            _viewpoints.Clear();
            _childGuids.Clear();
            _viewpointItems.Clear();
            _checkedViewpoints.Clear();

            ViewpointsSelectedCount = 0;
        }

        private void SetInitialState()
        {
            // Sets the field directly, so no change notification is raised and OnSearch does not
            // run. Visibility is reset to the top tier, which collapses the tree to its roots.
            _searchTerm = string.Empty;

            foreach (ViewpointItemModel vp in _viewpoints)
            {
                vp.IsChecked = false;
                vp.IsExpanded = false;
                vp.IsVisible = vp.Tier == 0;
            }

            UpdateViewpointsSelectedCount();
        }

        /// <summary>
        /// Updates the passed in Group and each nested Group, checking if they are empty. An empty
        /// Group has no Viewpoint children, only other Groups.
        /// </summary>
        /// <param name="guid">The Group being processed</param>
        /// <returns>Whether or not the passed in Group and it's nested children group are empty</returns>
        private bool UpdateEmptyGroup(Guid guid)
        {
            // Starts true, so a group whose child list is empty counts as empty. Indexing
            // _childGuids throws if the group has no entry.
            bool result = true;

            foreach (var childGuid in _childGuids[guid])
            {
                if (_viewpointItems[childGuid].IsGroup == false)
                {
                    result = false;
                }
                else if (_viewpointItems[childGuid].IsGroup)
                {
                    // The &= operator evaluates the recursive call every time, so every nested
                    // group gets its flag set even after a viewpoint has made the result false.
                    // Example: group A holds only group B, which holds one viewpoint, so B is
                    // false and A becomes true & false = false.
                    result &= UpdateEmptyGroup(childGuid);
                }
            }

            _viewpointItems[guid].IsEmptyGroup = result;

            return result;
        }

        private void SavedViewpointChanged(object sender, SavedItemChangedEventArgs args)
        {
            // Selection changes leave the tree unchanged; any other change rebuilds it while
            // keeping the current flags.
            if (args.Action == SavedItemChangedAction.Selected)
            {
                return;
            }

            BuildTree();
            ViewpointsView.Refresh();
        }

        private void UpdateParentsCheckedState(ViewpointItemModel item)
        {
            if (item.ParentGuid != Guid.Empty)
            {
                // A parent is checked only when every child is checked. Example: children checked,
                // checked, unchecked gives true & true & false = false. The result then climbs to
                // the root.
                bool isChecked = true;

                foreach (var child in _childGuids[item.ParentGuid])
                {
                    isChecked &= _viewpointItems[child].IsChecked;
                }

                _viewpointItems[item.ParentGuid].IsChecked = isChecked;

                UpdateParentsCheckedState(_viewpointItems[item.ParentGuid]);
            }
        }

        private void UpdateParentsVisibleState(ViewpointItemModel item)
        {
            if (item.ParentGuid != Guid.Empty)
            {
                _viewpointItems[item.ParentGuid].IsVisible = true;

                UpdateParentsVisibleState(_viewpointItems[item.ParentGuid]);
            }
        }

        private void UpdateChildrenCheckedState(ViewpointItemModel item)
        {
            // A leaf has no child entry, so only its own membership in the checked set is updated.
            if (!_childGuids.ContainsKey(item.Guid))
            {
                UpdateCheckedItemsCollection(item);
                return;
            }

            foreach (var childGuid in _childGuids[item.Guid])
            {
                // With a search active, only visible children follow the parent, so hidden items
                // keep their state when a filtered folder is ticked.
                if (string.IsNullOrEmpty(SearchTerm))
                {
                    _viewpointItems[childGuid].IsChecked = item.IsChecked;
                }
                else if (_viewpointItems[childGuid].IsVisible)
                {
                    _viewpointItems[childGuid].IsChecked = item.IsChecked;
                }

                UpdateCheckedItemsCollection(_viewpointItems[childGuid]);

                UpdateChildrenCheckedState(_viewpointItems[childGuid]);
            }
        }

        private void UpdateCheckedItemsCollection(ViewpointItemModel item)
        {
            // Groups and unchecked items are removed if present; Contains guards keep each
            // viewpoint in the list at most once.
            if (!item.IsGroup && item.IsChecked)
            {
                if (!_checkedViewpoints.Contains(item))
                {
                    _checkedViewpoints.Add(item);
                }
            }
            else
            {
                if (_checkedViewpoints.Contains(item))
                {
                    _checkedViewpoints.Remove(item);
                }
            }
        }

        private void UpdateViewpointsSelectedCount()
        {
            int count = 0;

            foreach (ViewpointItemModel vp in _viewpointItems.Values)
            {
                if (!vp.IsGroup && vp.IsChecked)
                {
                    count += 1;
                }
            }

            // Counts checked viewpoints, not groups. Add is enabled only for 1 to MaxViewpoints of
            // them.
            AddViewpointButtonEnabled = count > 0 && count <= Helpers.Constants.MaxViewpoints;

            // The error is always removed first, so it is never left showing once the count is
            // back within the limit.
            PubSub.Instance.Publish(Notification.MessageRemovePublish, _maxViewpointsError);

            if (count > Helpers.Constants.MaxViewpoints)
            {
                // The second value is the excess. Example: MaxViewpoints + 3 checked asks the user
                // to uncheck 3.
                _maxViewpointsError.Message = string.Format(Resources.ErrorMaxViewpointsUncheck, Helpers.Constants.MaxViewpoints, count - Helpers.Constants.MaxViewpoints);
                PubSub.Instance.Publish(Notification.MessageAddPublish, _maxViewpointsError);
            }

            ViewpointsSelectedCount = count;
        }

        /// <summary>
        /// The parameter is the visibility to apply to descendants; no child's IsExpanded flag is
        /// changed here.
        /// </summary>
        private void UpdateChildrenExpandedState(ViewpointItemModel item, bool isVisible)
        {
            if (!_childGuids.ContainsKey(item.Guid))
            {
                return;
            }

            foreach (var childGuid in _childGuids[item.Guid])
            {
                _viewpointItems[childGuid].IsVisible = isVisible;

                // Collapsing hides every descendant at every depth.
                if (!isVisible)
                {
                    UpdateChildrenExpandedState(_viewpointItems[childGuid], false);
                }
                else
                {
                    // Expanding shows direct children and reopens only those subfolders that were
                    // left expanded, restoring the earlier layout.
                    if (_viewpointItems[childGuid].IsExpanded)
                    {
                        UpdateChildrenExpandedState(_viewpointItems[childGuid], true);
                    }
                }
            }
        }
    }
}
