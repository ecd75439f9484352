/*
 * Lets the user pick drawings for an RFI from a two-level list in which Tier 0 rows head a
 * discipline and the rows after them hold its drawings. OnGetDrawings rebuilds
 * DrawingViewItemModels, and CheckedDrawings keeps chosen drawings by Id across reloads so they
 * come back checked. Clicks push check state from a header down to its children and from children
 * up to the header, then refresh the count and button. Searching hides drawings by name, and
 * headers left with no visible children are hidden. Opening the view resets the selection and
 * loads areas or all drawings, as DrawingsByArea says.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    internal class RfiAddDrawingViewModel : BaseViewModel, IViewChange, ISubscriber, IOnGetProjectConfiguration, IOnGetDrawings
    {
        /// <summary>
        /// Filter text, compared lowercased against each drawing's Name in OnSearch; an empty term
        /// matches every drawing.
        /// </summary>
        private string _searchTerm = string.Empty;
        /// <summary>
        /// Area whose drawings were last requested; OnAreaSelected compares it with DrawingArea to
        /// skip a repeat request, and ResetView clears it.
        /// </summary>
        private VeldalinDrawingArea _currentDrawingArea;
        private VeldalinDrawingArea _drawingArea;

        /// <summary>
        /// Set from the project configuration; decides whether opening the view loads drawing areas
        /// or all drawings, and whether ResetView empties the rows.
        /// </summary>
        private bool _drawingsByArea;
        private bool _addDrawingButtonEnabled;

        private int _drawingsSelectedCount;

        public RelayCommand ArrowClick { get; }
        public RelayCommand CancelClick { get; }
        public RelayCommand AddDrawingClick { get; }
        public RelayCommand AreaSelected { get; }
        public RelayCommand RowClick { get; }
        public RelayCommand CheckboxClick { get; }
        public RelayCommand ClearClick { get; }

        public ObservableCollection<VeldalinDrawingArea> DrawingAreas => lazyLoader.DrawingAreas;

        /// <summary>
        /// Chosen drawings, at most one per Id, added only from child rows. It outlives
        /// OnGetDrawings so a reload re-checks earlier choices, and it shrinks only through
        /// unchecking or ResetView.
        /// </summary>
        public List<VeldalinDrawing> CheckedDrawings { get; set; } = new List<VeldalinDrawing>();

        public ObservableCollection<RfiAddDrawingViewItemModel> DrawingViewItemModels { get; } = new ObservableCollection<RfiAddDrawingViewItemModel>();

        [ObservesLazyLoaderProperty] public bool LoadingDrawingAreas => lazyLoader.LoadingDrawingAreas;
        [ObservesLazyLoaderProperty] public bool LoadingDrawings => lazyLoader.LoadingDrawings;

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // Only a real change runs OnSearch, so assigning the same text, such as clearing
                // an already empty box, does no filtering pass.
                if (_searchTerm != value)
                {
                    SetField(ref _searchTerm, value);
                    OnSearch();
                }
            }
        }

        public VeldalinDrawingArea DrawingArea
        {
            get => _drawingArea;
            set => SetField(ref _drawingArea, value);
        }
        public bool DrawingsByArea
        {
            get => _drawingsByArea;
            set => SetField(ref _drawingsByArea, value);
        }

        public bool AddDrawingButtonEnabled
        {
            get => _addDrawingButtonEnabled;
            set => SetField(ref _addDrawingButtonEnabled, value);
        }

        public int DrawingsSelectedCount
        {
            get => _drawingsSelectedCount;
            set => SetField(ref _drawingsSelectedCount, value);
        }

        public RfiAddDrawingViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            // Command parameters are cast to RfiAddDrawingViewItemModel, so the row commands must
            // be bound with the row item as their parameter.
            ArrowClick = new RelayCommand(param => OnArrowClick((RfiAddDrawingViewItemModel)param));
            CancelClick = new RelayCommand(_ => OnCancelClick());
            AddDrawingClick = new RelayCommand(_ => OnAddDrawingClick());
            AreaSelected = new RelayCommand(_ => OnAreaSelected());
            RowClick = new RelayCommand(param => OnRowClick((RfiAddDrawingViewItemModel)param));
            CheckboxClick = new RelayCommand(param => OnCheckboxClick((RfiAddDrawingViewItemModel)param));
            ClearClick = new RelayCommand(_ => OnClearClick());

            AddDrawingButtonEnabled = false;
            DrawingsSelectedCount = 0;

            // Re-raises changes of the loader's area collection as a DrawingAreas property change,
            // so bindings to this pass-through property refresh.
            void DrawingAreas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                NotifyPropertyChanged(nameof(DrawingAreas));
            }
            lazyLoader.DrawingAreas.CollectionChanged += DrawingAreas_CollectionChanged;
        }

        private void OnClearClick()
        {
            SearchTerm = string.Empty;
        }

        /// <summary>
        /// Unlike OnRowClick this does not toggle IsChecked, so the item's current value is taken
        /// as the new state. A header first copies it to its children; then the item is synced into
        /// CheckedDrawings, the header recomputed and the count updated.
        /// </summary>
        private void OnCheckboxClick(RfiAddDrawingViewItemModel item)
        {
            if (item.Tier == 0)
            {
                UpdateChildrenCheckedState(item);
            }

            UpdateCheckedDrawingsList(item);
            UpdateParentCheckedState(item);
            UpdateDrawingsSelectedCount();
        }

        /* Update the IsChecked property of all child items to match that of the parent item */
        private void UpdateChildrenCheckedState(RfiAddDrawingViewItemModel item)
        {
            // Children are matched by Discipline, so a header reaches every non-header row of its
            // discipline wherever it sits, and each one is added to or removed from
            // CheckedDrawings.
            foreach (var drawing in DrawingViewItemModels)
            {
                if (drawing.Tier != 0 && drawing.Discipline == item.Discipline)
                {
                    drawing.IsChecked = item.IsChecked;
                    UpdateCheckedDrawingsList(drawing);
                }
            }
        }

        /* Update the IsChecked property of the parent item to match that of all it's children */
        private void UpdateParentCheckedState(RfiAddDrawingViewItemModel item)
        {
            // The header ends up checked only if every child of the discipline is checked; the
            // first unchecked child stops the scan. This relies on the header preceding its
            // children, as OnGetDrawings builds them; if a break came first, parent would stay
            // null and nothing would change. Passing a header also works, since only its
            // Discipline is used.
            bool allChildrenChecked = true;
            RfiAddDrawingViewItemModel parent = null;
            foreach (var drawing in DrawingViewItemModels)
            {
                if (drawing.Discipline == item.Discipline)
                {
                    if (drawing.Tier == 0)
                    {
                        parent = drawing;
                    }
                    else if (!drawing.IsChecked)
                    {
                        allChildrenChecked = false;
                        break;
                    }
                }
            }
            if (parent != null) { parent.IsChecked = allChildrenChecked; }
        }

        private void OnRowClick(RfiAddDrawingViewItemModel item)
        {
            // The click toggles the check itself, then follows the same steps as OnCheckboxClick.
            item.IsChecked = !item.IsChecked;
            if (item.Tier == 0)
            {
                UpdateChildrenCheckedState(item);
            }
            UpdateCheckedDrawingsList(item);
            UpdateParentCheckedState(item);
            UpdateDrawingsSelectedCount();
        }

        private void UpdateCheckedDrawingsList(RfiAddDrawingViewItemModel item)
        {
            // Tier 0 header rows are skipped. Matching is by Id, so unchecking removes an equal-Id
            // drawing even if it is another object from an earlier load, and checking never adds a
            // second copy.
            if (item.Tier != 0)
            {
                if (!item.IsChecked)
                {
                    var drawingInList = CheckedDrawings.Find(drawing => drawing.Id == item.Drawing.Id);
                    if (drawingInList != null)
                    {
                        CheckedDrawings.Remove(drawingInList);
                    }

                }
                else if (!CheckedDrawings.Any(d => d.Id == item.Drawing.Id))
                {
                    CheckedDrawings.Add(item.Drawing);
                }
            }
        }

        private void UpdateDrawingsSelectedCount()
        {
            // Example: three checked drawings give a count of 3 and an enabled button; unchecking
            // them all gives 0 and disables it.
            AddDrawingButtonEnabled = CheckedDrawings.Count != 0;
            DrawingsSelectedCount = CheckedDrawings.Count;
        }

        /// <summary>
        /// Walks the rows in order, taking the first row as the current header and each later Tier
        /// 0 row as the start of a new group. When a group ends, its header is shown and expanded
        /// if any child in it is visible, otherwise hidden and collapsed. Example: [A, a1 hidden,
        /// a2 visible, B, b1 hidden] leaves A shown and B hidden. An empty list does nothing.
        /// </summary>
        private void UpdateParentState()
        {
            RfiAddDrawingViewItemModel parent = null;
            var allChildrenNotVisible = true;

            foreach (var drawing in DrawingViewItemModels)
            {
                if (parent == null)
                {
                    parent = drawing;
                }
                else if (drawing.Tier == 0 && drawing != parent)
                {
                    parent.IsVisible = !allChildrenNotVisible;
                    parent.IsExpanded = !allChildrenNotVisible;
                    parent = drawing;
                    allChildrenNotVisible = true;
                }
                else if (drawing.IsVisible)
                {
                    allChildrenNotVisible = false;
                }

                // The last row closes the final group; if it is itself a header with no children,
                // that header is hidden.
                if (DrawingViewItemModels.Last() == drawing)
                {
                    parent.IsVisible = !allChildrenNotVisible;
                    parent.IsExpanded = !allChildrenNotVisible;
                }
            }
        }

        private void OnArrowClick(RfiAddDrawingViewItemModel item)
        {
            // Expanding shows every child of the discipline, including ones the current search has
            // hidden; collapsing hides them all.
            item.IsExpanded = !item.IsExpanded;
            UpdateChildrenExpandedState(item, item.IsExpanded);
        }

        private void UpdateChildrenExpandedState(RfiAddDrawingViewItemModel item, bool isVisible)
        {
            foreach (var drawing in DrawingViewItemModels)
            {
                if (drawing.Tier != 0 && drawing.Discipline == item.Discipline)
                {
                    drawing.IsVisible = isVisible;
                }
            }
        }

        private void OnAreaSelected()
        {
            // The loader's drawing list is cleared before the same-area check, so this happens
            // even when no new request follows.
            lazyLoader.DrawingList.Clear();

            // Choosing the area already loaded keeps the current rows and sends no request.
            if (_currentDrawingArea != null && _currentDrawingArea == DrawingArea) { return; }

            if (DrawingArea != null)
            {
                _currentDrawingArea = DrawingArea;
                lazyLoader.LoadingDrawings = true;
                // Nothing is returned here; DrawingViewItemModels is rebuilt only in
                // OnGetDrawings. Clearing the area instead empties the rows directly below.
                var mediator = new DrawingsMediator();
                mediator.GetDrawings(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, DrawingArea.Id);
            }
            else
            {
                DrawingViewItemModels.Clear();
            }
        }

        private void OnAddDrawingClick()
        {
            // ToArray publishes a copy, so ResetView clearing CheckedDrawings on the next visit
            // does not empty what was sent. The drawings go out before the switch back to the RFI
            // view.
            PubSub.Instance.Publish(Notification.AddRfiDrawings, CheckedDrawings.ToArray());
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Rfi);
        }

        private void OnCancelClick()
        {
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Rfi);
        }

        public void ViewChange(PluginView view)
        {
            // Every view change arrives here; only opening this view resets the selection, before
            // loading, so old checks do not carry into the new list.
            if (view.Equals(PluginView.RfiAddDrawing))
            {
                ResetView();
                if (DrawingsByArea)
                {
                    lazyLoader.LazyLoadDrawingAreas();
                }
                else
                {
                    lazyLoader.LazyLoadDrawings();
                }
            }
        }

        private void ResetView()
        {
            // Rows are unchecked as well as the list cleared, since in all-drawings mode the rows
            // are kept and would otherwise show old checks. In area mode they are dropped because
            // the area is reset to null.
            foreach (var drawingViewItemModel in DrawingViewItemModels)
            {
                drawingViewItemModel.IsChecked = false;
            }
            CheckedDrawings.Clear();
            if (DrawingsByArea) { DrawingViewItemModels.Clear(); }
            DrawingArea = null;
            _currentDrawingArea = null;
            UpdateDrawingsSelectedCount();
        }

        private void OnSearch()
        {
            // Case-insensitive substring match on the drawing name. Only child rows are filtered;
            // headers follow from their children in UpdateParentState.
            var term = SearchTerm.ToLower();
            foreach (var drawing in DrawingViewItemModels)
            {
                if (drawing.Tier != 0)
                {
                    var isVisible = drawing.Drawing.Name.ToLower().Contains(term);
                    drawing.IsVisible = isVisible;
                }
            }
            UpdateParentState();
        }

        public void OnGetProjectConfiguration(VeldalinProjectConfiguration config, bool success)
        {
            // A failed configuration load keeps the previous mode.
            if (success)
            {
                DrawingsByArea = config.DrawingsByArea;
            }
        }

        public void OnGetDrawings(VeldalinDrawing[] drawings, bool success, bool areaEnable)
        {
            // Clearing the search first keeps an old term from applying to the new rows; if the
            // term was not already empty, this also runs OnSearch over the old rows before they
            // are cleared.
            SearchTerm = string.Empty;
            DrawingViewItemModels.Clear();

            RfiAddDrawingViewItemModel parent = null;

            foreach (var drawing in drawings)
            {
                // Name is rewritten on the drawing object itself: number A-101 and title Plan
                // become "A-101 - Plan", which the row label and search then use.
                drawing.Name = $"{drawing.Number} - {drawing.Title}";
                // A header row is added the first time a discipline Id appears. Headers stay next
                // to their children, as UpdateParentState expects, when drawings arrive ordered by
                // discipline.
                if (!DrawingViewItemModels.Any(d => d.Discipline == drawing.Discipline.Id))
                {
                    if (parent != null)
                    {
                        // A finished group's header becomes checked only if all its children came
                        // back checked.
                        UpdateParentCheckedState(parent);
                    }
                    var parentItem = new RfiAddDrawingViewItemModel(drawing.Discipline.Name, null)
                    {
                        Discipline = drawing.Discipline.Id,
                    };
                    DrawingViewItemModels.Add(parentItem);
                    parent = parentItem;
                }
                var child = new RfiAddDrawingViewItemModel(drawing.Name, drawing);
                // Drawings chosen before the reload are re-checked by Id.
                if (CheckedDrawings.Any(d => d.Id == child.Drawing.Id))
                {
                    child.IsChecked = true;
                }
                DrawingViewItemModels.Add(child);
            }
            // The last group has no following header to close it, so it is settled here; empty
            // input leaves parent null.
            if (parent != null)
            {
                UpdateParentCheckedState(parent);
            }
        }
    }
}
