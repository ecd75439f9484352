/*
 * Backs a filter panel for coordination issues. It holds checkable lists for assignees, assignee
 * companies, issue types, locations, priorities, sources, statuses and trades, plus created-at and
 * due-date ranges, and turns the checked items into a Filter that it publishes through PubSub. The
 * callbacks that refill a list re-apply the selections stored in _previousFilter, the last filter
 * published, so choices survive reloads. Apply and Cancel publish a filter and switch back to the
 * list view. A new BIM file id from a get or post resets the sections to their defaults and
 * publishes that default filter. Field visibility, read from the configurable field sets manager,
 * decides whether most sections feed into the Filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Fields;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Properties;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public partial class FiltersViewModel : BaseViewModel,
        IOnGetAssigneeCompanies,
        ISubscriber,
        IOnGetBimFile,
        IOnGetFilterAssignees,
        IOnGetFilterLocations,
        IOnGetFilterSources,
        IOnGetLocations,
        IOnGetTrades,
        IOnPostBimFile,
        IViewChange
    {
        /// <summary>
        /// Supplies the per-field visibility flags read in QueryConfigurableFields and raises the
        /// change event that makes them be read again.
        /// </summary>
        private readonly IConfigurableFieldSetsManager _configurableFieldSetsManager;

        /// <summary>
        /// Maps a location id to the ids of its direct children, built by OnGetLocations and walked
        /// by RecursivelyCheckSublocations. Every location received gets a key, even one with no
        /// children, so a leaf maps to an empty list.
        /// </summary>
        private readonly Dictionary<long, List<long>> _sublocations = new Dictionary<long, List<long>>();

        /// <summary>
        /// These flags start true and stay that way until QueryConfigurableFields reads the
        /// configured values. A false flag makes its section contribute an empty list, or null
        /// dates, to any Filter built here.
        /// </summary>
        private bool _isAssigneeVisible = true;
        private bool _isDueDateVisible = true;
        private bool _isIssueTypeVisible = true;
        private bool _isLocationVisible = true;
        private bool _isPriorityVisible = true;
        private bool _isTradeVisible = true;

        /// <summary>
        /// The search terms start empty. Because every string contains the empty string, an empty
        /// term leaves every item visible.
        /// </summary>
        private string _searchTermAssignees = string.Empty;
        private string _searchTermAssigneeCompanies = string.Empty;
        private string _searchTermLocations = string.Empty;
        private string _searchTermSources = string.Empty;
        private string _searchTermTrades = string.Empty;

        /// <summary>
        /// The last filter published by Apply or by a BIM file reset. It may be null after an Apply
        /// with nothing selected. Cancel publishes it again, the Restore methods copy its
        /// selections back onto the lists, and OnApplyClick compares its Sources against the new
        /// ones.
        /// </summary>
        private Filter _previousFilter;
        /// <summary>
        /// The current BIM file, set only when a get or post succeeds with a different id. Its
        /// source entry is kept at the top of Sources and is checked by default on reset.
        /// </summary>
        private BimFile _bimFile;
        private DateTime? _createdAtStart;
        private DateTime? _createdAtEnd;
        private DateTime? _dueDateStart;
        private DateTime? _dueDateEnd;
        private bool _hasTrades;
        private bool _isAssigneesExpanded;
        private bool _isAssigneeCompaniesExpanded;
        private bool _isCreatedAtExpanded;
        private bool _isDueDateExpanded;
        private bool _isIssueTypesExpanded;
        private bool _isLocationsExpanded;
        private bool _isPrioritiesExpanded;
        private bool _isSourcesExpanded;
        private bool _isStatusesExpanded;
        private bool _isTradesExpanded;

        /// <summary>
        /// A plain property that raises no change notification. It is read on each location click
        /// to decide whether the clicked location's descendants get checked too.
        /// </summary>
        public bool IsIncludeSublocations { get; set; }

        /// <summary>
        /// Assigned once in the constructor, after the issue types are sorted, rather than with an
        /// initializer like the other lists.
        /// </summary>
        public ObservableCollection<FiltersViewItemModel<string>> IssueTypes { get; }

        public ObservableCollection<FiltersViewItemModel<CoordinationIssueFilterItem>> Assignees { get; } =
           new ObservableCollection<FiltersViewItemModel<CoordinationIssueFilterItem>>();

        public ObservableCollection<FiltersViewItemModel<VeldalinCompany>> AssigneeCompanies { get; } =
           new ObservableCollection<FiltersViewItemModel<VeldalinCompany>>();

        public ObservableCollection<FiltersViewItemModel<CoordinationIssueFilterItem>> Locations { get; } =
           new ObservableCollection<FiltersViewItemModel<CoordinationIssueFilterItem>>();

        /// <summary>
        /// The four priorities are fixed and start unchecked. Data holds the value that goes into
        /// the Filter, and Text holds the localized label.
        /// </summary>
        public ObservableCollection<FiltersViewItemModel<string>> Priorities { get; } =
           new ObservableCollection<FiltersViewItemModel<string>>
           {
               new FiltersViewItemModel<string>
               {
                    Text = Resources.PriorityLow, Data = "low", IsChecked = false
               },
               new FiltersViewItemModel<string>
               {
                    Text = Resources.PriorityMedium, Data = "medium", IsChecked = false
               },
               new FiltersViewItemModel<string>
               {
                    Text = Resources.PriorityHigh, Data = "high", IsChecked = false
               },
               new FiltersViewItemModel<string>
               {
                    Text = Resources.PriorityCritical, Data = "critical", IsChecked = false
               },
           };

        public ObservableCollection<FiltersViewItemModel<CoordinationIssueFilterItem>> Sources { get; } =
           new ObservableCollection<FiltersViewItemModel<CoordinationIssueFilterItem>>();

        /// <summary>
        /// The statuses are fixed, and all start checked except closed; ResetStatusDefaults
        /// restores this same pattern. Data is the value that goes into the Filter, so the Elevated
        /// label maps to "blocked" and the Released label maps to "unblocked".
        /// </summary>
        public ObservableCollection<FiltersViewItemModel<string>> Statuses { get; } =
           new ObservableCollection<FiltersViewItemModel<string>>
           {
               new FiltersViewItemModel<string>
               {
                    Text = Resources.StatusClosed, Data = "closed", IsChecked = false
               },
               new FiltersViewItemModel<string>
               {
                    Text = Resources.StatusElevated, Data = "blocked", IsChecked = true
               },
               new FiltersViewItemModel<string>
               {
                    Text = Resources.StatusMovedToObservation, Data = "moved_to_observation", IsChecked = true
               },
               new FiltersViewItemModel<string>
               {
                    Text = Resources.StatusOpen, Data = "open", IsChecked = true
               },
               new FiltersViewItemModel<string>
               {
                    Text = Resources.StatusReadyForReview, Data = "ready_for_review", IsChecked = true
               },
               new FiltersViewItemModel<string>
               {
                    Text = Resources.StatusReleased, Data = "unblocked", IsChecked = true
               },
           };

        public ObservableCollection<FiltersViewItemModel<VeldalinTrade>> Trades { get; } =
            new ObservableCollection<FiltersViewItemModel<VeldalinTrade>>();

        /// <summary>
        /// The visibility properties go through SetField so the view can react when
        /// QueryConfigurableFields changes them.
        /// </summary>
        public bool IsAssigneeVisible
        {
            get => _isAssigneeVisible;
            set => SetField(ref _isAssigneeVisible, value);
        }

        public bool IsDueDateVisible
        {
            get => _isDueDateVisible;
            set => SetField(ref _isDueDateVisible, value);
        }

        public bool IsIssueTypeVisible
        {
            get => _isIssueTypeVisible;
            set => SetField(ref _isIssueTypeVisible, value);
        }

        public bool IsLocationVisible
        {
            get => _isLocationVisible;
            set => SetField(ref _isLocationVisible, value);
        }

        public bool IsPriorityVisible
        {
            get => _isPriorityVisible;
            set => SetField(ref _isPriorityVisible, value);
        }

        public bool IsTradeVisible
        {
            get => _isTradeVisible;
            set => SetField(ref _isTradeVisible, value);
        }

        /// <summary>
        /// The date bounds are nullable, and null means no bound. OnCreatedAtClick and
        /// OnDueDateClick pull an end that falls before its start up to the start.
        /// </summary>
        public DateTime? CreatedAtStart
        {
            get => _createdAtStart;
            set => SetField(ref _createdAtStart, value);
        }

        public DateTime? CreatedAtEnd
        {
            get => _createdAtEnd;
            set => SetField(ref _createdAtEnd, value);
        }

        public DateTime? DueDateStart
        {
            get => _dueDateStart;
            set => SetField(ref _dueDateStart, value);
        }

        public DateTime? DueDateEnd
        {
            get => _dueDateEnd;
            set => SetField(ref _dueDateEnd, value);
        }

        /// <summary>
        /// True when the last OnGetTrades call delivered at least one trade.
        /// </summary>
        public bool HasTrades
        {
            get => _hasTrades;
            set => SetField(ref _hasTrades, value);
        }

        /// <summary>
        /// The expanded flags control which sections are open. The Restore methods open a section
        /// when its restored selection is non-empty, and ClearAllFilters collapses the sections it
        /// clears.
        /// </summary>
        public bool IsAssigneesExpanded
        {
            get => _isAssigneesExpanded;
            set => SetField(ref _isAssigneesExpanded, value);
        }

        public bool IsAssigneeCompaniesExpanded
        {
            get => _isAssigneeCompaniesExpanded;
            set => SetField(ref _isAssigneeCompaniesExpanded, value);
        }

        public bool IsCreatedAtExpanded
        {
            get => _isCreatedAtExpanded;
            set => SetField(ref _isCreatedAtExpanded, value);
        }

        public bool IsDueDateExpanded
        {
            get => _isDueDateExpanded;
            set => SetField(ref _isDueDateExpanded, value);
        }

        public bool IsIssueTypesExpanded
        {
            get => _isIssueTypesExpanded;
            set => SetField(ref _isIssueTypesExpanded, value);
        }

        public bool IsLocationsExpanded
        {
            get => _isLocationsExpanded;
            set => SetField(ref _isLocationsExpanded, value);
        }

        public bool IsPrioritiesExpanded
        {
            get => _isPrioritiesExpanded;
            set => SetField(ref _isPrioritiesExpanded, value);
        }

        public bool IsSourcesExpanded
        {
            get => _isSourcesExpanded;
            set => SetField(ref _isSourcesExpanded, value);
        }

        public bool IsStatusesExpanded
        {
            get => _isStatusesExpanded;
            set => SetField(ref _isStatusesExpanded, value);
        }

        public bool IsTradesExpanded
        {
            get => _isTradesExpanded;
            set => SetField(ref _isTradesExpanded, value);
        }

        /// <summary>
        /// The counts are recomputed on every read and raise no notification by themselves. Any
        /// code that changes IsChecked has to call NotifyPropertyChanged with the matching count
        /// name, as the click, clear and restore methods do.
        /// </summary>
        public int CountAssigneesChecked => Assignees.Count(assignee => assignee.IsChecked);

        public int CountAssigneeCompaniesChecked => AssigneeCompanies.Count(assignee => assignee.IsChecked);

        public int CountIssueTypesChecked => IssueTypes.Count(issueType => issueType.IsChecked);

        public int CountLocationsChecked => Locations.Count(location => location.IsChecked);

        public int CountPrioritiesChecked => Priorities.Count(priority => priority.IsChecked);

        public int CountSourcesChecked => Sources.Count(status => status.IsChecked);

        public int CountStatusesChecked => Statuses.Count(status => status.IsChecked);

        public int CountTradesChecked => Trades.Count(trade => trade.IsChecked);

        /// <summary>
        /// Each search term setter passes its search method as the onChanged callback of SetField.
        /// Typing in a box therefore re-filters the matching list's item visibility.
        /// </summary>
        public string SearchTermAssignees
        {
            get => _searchTermAssignees;
            set => SetField(ref _searchTermAssignees, value, onChanged: (_) => OnSearchAssignees());
        }

        public string SearchTermAssigneeCompanies
        {
            get => _searchTermAssigneeCompanies;
            set => SetField(ref _searchTermAssigneeCompanies, value, onChanged: (_) => OnSearchAssigneeCompanies());
        }

        public string SearchTermLocations
        {
            get => _searchTermLocations;
            set => SetField(ref _searchTermLocations, value, onChanged: (_) => OnSearchLocations());
        }

        public string SearchTermSources
        {
            get => _searchTermSources;
            set => SetField(ref _searchTermSources, value, onChanged: (_) => OnSearchSources());
        }

        public string SearchTermTrades
        {
            get => _searchTermTrades;
            set => SetField(ref _searchTermTrades, value, onChanged: (_) => OnSearchTrades());
        }

        public RelayCommand ApplyClick { get; }

        public RelayCommand AssigneeClick { get; }

        public RelayCommand AssigneeCompanyClick { get; }

        public RelayCommand CancelClick { get; }

        public RelayCommand ClearAllFiltersClick { get; }

        public RelayCommand ClearSelectedClick { get; }

        public RelayCommand ClearAssigneeCompaniesSearchClick { get; }

        public RelayCommand ClearAssigneesSearchClick { get; }

        public RelayCommand ClearLocationsSearchClick { get; }

        public RelayCommand ClearSourcesSearchClick { get; }

        public RelayCommand CreatedAtClick { get; }

        public RelayCommand DueDateClick { get; }

        public RelayCommand IssueTypeClick { get; }

        public RelayCommand LocationClick { get; }

        public RelayCommand PriorityClick { get; }

        public RelayCommand SourceClick { get; }

        public RelayCommand StatusClick { get; }

        public RelayCommand TradeClick { get; }

        public FiltersViewModel(
            ILazyLoader lazyLoader,
            IVeldalinLogger logger,
            IConfigurableFieldSetsManager configurableFieldSetsManager)
            : base(lazyLoader, logger)
        {
            _configurableFieldSetsManager = configurableFieldSetsManager;

            // Reads field visibility, and subscribes to field-set changes, before the commands and
            // lists are built.
            QueryConfigurableFields();

            ApplyClick = new RelayCommand((_) => OnApplyClick());
            AssigneeClick = new RelayCommand((_) => OnAssigneeClick());
            AssigneeCompanyClick = new RelayCommand((_) => OnAssigneeCompanyClick());
            CancelClick = new RelayCommand((_) => OnCancelClick());
            ClearAllFiltersClick = new RelayCommand((_) => ClearAllFilters());
            ClearAssigneesSearchClick = new RelayCommand((_) => OnClearAssigneesSearchClick());
            ClearAssigneeCompaniesSearchClick = new RelayCommand((_) => OnClearAssigneeCompaniesSearchClick());
            ClearLocationsSearchClick = new RelayCommand((_) => OnClearLocationsSearchClick());
            // The command parameter has to be one of the section names handled in
            // OnClearSelectedClick. The cast fails for a parameter that is not a string.
            ClearSelectedClick = new RelayCommand((section) => OnClearSelectedClick((string)section));
            ClearSourcesSearchClick = new RelayCommand((_) => OnClearSourcesSearchClick());
            CreatedAtClick = new RelayCommand((_) => OnCreatedAtClick());
            DueDateClick = new RelayCommand((_) => OnDueDateClick());
            IssueTypeClick = new RelayCommand((_) => OnIssueTypeClick());
            // The parameter is the clicked location item. OnLocationClick needs it to find the
            // location's descendants.
            LocationClick = new RelayCommand((p) => OnLocationClick((FiltersViewItemModel<CoordinationIssueFilterItem>)p));
            PriorityClick = new RelayCommand((_) => OnPriorityClick());
            SourceClick = new RelayCommand((_) => OnSourceClick());
            StatusClick = new RelayCommand((_) => OnStatusClick());
            TradeClick = new RelayCommand((_) => OnTradeClick());

            // Every issue type starts unchecked.
            const bool defaultIsChecked = false;

            // The eight named issue types are sorted by their localized Text. The order therefore
            // follows the display language, not the Data keys.
            List<FiltersViewItemModel<string>> issueTypes = new List<FiltersViewItemModel<string>>
            {
                new FiltersViewItemModel<string>
                {
                    Text = Resources.BuildingCode, Data = "building_code", IsChecked = defaultIsChecked
                },
                new FiltersViewItemModel<string>
                {
                    Text = Resources.Clash, Data = "clash", IsChecked = defaultIsChecked
                },
                new FiltersViewItemModel<string>
                {
                    Text = Resources.ClientFeedback, Data = "client_feedback", IsChecked = defaultIsChecked
                },
                new FiltersViewItemModel<string>
                {
                    Text = Resources.Constructability, Data = "constructability", IsChecked = defaultIsChecked
                },
                new FiltersViewItemModel<string>
                {
                    Text = Resources.Coordination, Data = "coordination", IsChecked = defaultIsChecked
                },
                new FiltersViewItemModel<string>
                {
                    Text = Resources.DesignReview, Data = "design_review", IsChecked = defaultIsChecked
                },
                new FiltersViewItemModel<string>
                {
                    Text = Resources.ExistingCondition, Data = "existing_condition", IsChecked = defaultIsChecked
                },
                new FiltersViewItemModel<string>
                {
                    Text = Resources.RequirementChange, Data = "requirement_change", IsChecked = defaultIsChecked
                }
            }.OrderBy(x => x.Text).ToList();

            // Other is appended after the sort so it always stays last, whatever its translated
            // text would sort to.
            issueTypes.Add(new FiltersViewItemModel<string>
            {
                Text = Resources.Other, Data = "other", IsChecked = defaultIsChecked
            });

            IssueTypes = new ObservableCollection<FiltersViewItemModel<string>>(issueTypes);
        }

        /// <summary>
        /// Clears the checks or dates of one section, chosen by name. A name that matches no case
        /// does nothing. "DateCreated" maps to the created-at range.
        /// </summary>
        private void OnClearSelectedClick(string section)
        {
            switch (section)
            {
                case "Assignees":
                    ClearAssignees();
                    break;
                case "AssigneeCompanies":
                    ClearAssigneeCompanies();
                    break;
                case "DateCreated":
                    ClearCreatedAt();
                    break;
                case "DueDate":
                    ClearDueDate();
                    break;
                case "IssueTypes":
                    ClearIssueTypes();
                    break;
                case "Locations":
                    ClearLocations();
                    break;
                case "Priorities":
                    ClearPriorities();
                    break;
                case "Sources":
                    ClearSources();
                    break;
                case "Statuses":
                    ClearStatuses();
                    break;
                case "Trades":
                    ClearTrades();
                    break;
            }
        }

        /// <summary>
        /// Puts the panel back to its defaults and publishes the resulting filter right away.
        /// Unlike OnApplyClick, this always publishes a Filter and never null. With a BIM file set,
        /// the default filter holds that file as its one source and every status except closed.
        /// </summary>
        private void ResetAllFilters()
        {
            ApplyDefaultFilters();

            // Hidden sections contribute empty lists, or null due dates. Created-at dates, sources
            // and statuses go in regardless of visibility.
            Filter filter = new Filter(
                CreatedAtStart, CreatedAtEnd,
                IsDueDateVisible ? DueDateStart : null,
                IsDueDateVisible ? DueDateEnd : null,
                IsAssigneeVisible ? Assignees.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<CoordinationIssueFilterItem>(),
                IsAssigneeVisible ? AssigneeCompanies.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<VeldalinCompany>(),
                IsIssueTypeVisible ? IssueTypes.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<string>(),
                IsLocationVisible ? Locations.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<CoordinationIssueFilterItem>(),
                IsPriorityVisible ?  Priorities.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<string>(),
                Sources.Where(i => i.IsChecked).Select(i => i.Data).ToList(),
                Statuses.Where(i => i.IsChecked).Select(i => i.Data).ToList(),
                IsTradeVisible ? Trades.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<VeldalinTrade>());

            // Stored before publishing, so a later Cancel, Restore or source comparison starts
            // from this default filter.
            _previousFilter = filter;

            PubSub.Instance.Publish(Notification.ApplyFilter, filter);
        }

        // NOTE:  This resets everything without observing the visibility of each item
        private void ApplyDefaultFilters()
        {
            // The order matters here. ClearAllFilters unchecks every status and source, and the
            // two Reset calls then re-check the defaults. Running the resets first would have
            // their checks wiped out.
            ClearAllFilters();
            ResetSourceDefaults();
            ResetStatusDefaults();
        }

        /// <summary>
        /// Unchecks assignees, assignee companies, locations, sources and statuses, nulls both date
        /// ranges, collapses those sections and empties the four search boxes it names. Issue
        /// types, priorities and trades keep their checks.
        /// </summary>
        private void ClearAllFilters()
        {
            ClearAssignees();
            ClearAssigneeCompanies();
            ClearCreatedAt();
            ClearDueDate();
            ClearLocations();
            ClearSources();
            ClearStatuses();

            IsAssigneesExpanded = false;
            IsAssigneeCompaniesExpanded = false;
            IsCreatedAtExpanded = false;
            IsDueDateExpanded = false;
            IsLocationsExpanded = false;
            IsSourcesExpanded = false;
            IsStatusesExpanded = false;

            // Setting the terms to empty also runs each search callback through SetField, so
            // hidden items in those lists become visible again.
            SearchTermAssignees = string.Empty;
            SearchTermAssigneeCompanies = string.Empty;
            SearchTermLocations = string.Empty;
            SearchTermSources = string.Empty;
        }

        /// <summary>
        /// Publishes the filter built from the panel, asks for a refresh when the set of sources
        /// changed, remembers the filter, and switches to the list view.
        /// </summary>
        private void OnApplyClick()
        {
            // When nothing in the listed fields is set, null is published instead of a Filter,
            // meaning no filtering.
            Filter filter = CreatedAtStart != null ||
                CreatedAtEnd != null ||
                DueDateStart != null ||
                DueDateEnd != null ||
                CountAssigneesChecked != 0 ||
                CountAssigneeCompaniesChecked != 0 ||
                CountLocationsChecked != 0 ||
                CountSourcesChecked != 0 ||
                CountStatusesChecked != 0 ||
                CountIssueTypesChecked != 0 ||
                CountPrioritiesChecked != 0 ||
                CountTradesChecked != 0 ?
                    new Filter(
                        CreatedAtStart, CreatedAtEnd,
                        IsDueDateVisible ? DueDateStart : null,
                        IsDueDateVisible ? DueDateEnd : null,
                        IsAssigneeVisible ? Assignees.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<CoordinationIssueFilterItem>(),
                        IsAssigneeVisible ? AssigneeCompanies.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<VeldalinCompany>(),
                        IsIssueTypeVisible ? IssueTypes.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<string>(),
                        IsLocationVisible ? Locations.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<CoordinationIssueFilterItem>(),
                        IsPriorityVisible ?  Priorities.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<string>(),
                        Sources.Where(i => i.IsChecked).Select(i => i.Data).ToList(),
                        Statuses.Where(i => i.IsChecked).Select(i => i.Data).ToList(),
                        IsTradeVisible ? Trades.Where(i => i.IsChecked).Select(i => i.Data).ToList() : new List<VeldalinTrade>()) :
                        null;

            // Published before the source comparison and before _previousFilter is overwritten.
            // The comparison needs the old value.
            PubSub.Instance.Publish(Notification.ApplyFilter, filter);

            // Comparing against the previous sources decides whether a RefreshRequest is needed.
            // For example, previous sources with ids 3 and 7 against new sources 7 and 3 count as
            // equal, so no refresh is sent. A null filter counts as having no sources.
            if (AreSourcesDifferent(_previousFilter?.Sources, filter?.Sources))
            {
                PubSub.Instance.Publish(Notification.RefreshRequest);
            }

            _previousFilter = filter;

            // Switching to the list view happens after every other publish, whichever branch ran.
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
        }

        /// <summary>
        /// Reports whether two source lists hold different ids. Null and empty are treated the
        /// same. Both lists are sorted by Id in place, so the Sources lists of the filters passed
        /// in are left ordered by Id.
        /// </summary>
        private bool AreSourcesDifferent(List<CoordinationIssueFilterItem> first, List<CoordinationIssueFilterItem> second)
        {
            bool hasDifferences = false;

            bool hasFirstNotNull = first?.Any() ?? false;
            bool hasSecondNotNull = second?.Any() ?? false;

            // Exactly one side has items, so the lists differ without comparing ids.
            if ((hasFirstNotNull && !hasSecondNotNull) ||
                (!hasFirstNotNull && hasSecondNotNull))
            {
                hasDifferences = true;
            }
            else if (hasFirstNotNull && hasSecondNotNull)
            {
                // After sorting by Id, equal sets of ids line up index by index and can be
                // compared pairwise.
                first.Sort((CoordinationIssueFilterItem x, CoordinationIssueFilterItem y) => x.Id.CompareTo(y.Id));
                second.Sort((CoordinationIssueFilterItem x, CoordinationIssueFilterItem y) => x.Id.CompareTo(y.Id));
                // The loop runs to the longer list. Past the end of the shorter one,
                // ElementAtOrDefault gives null, so a length difference shows up as a mismatch.
                // For example, ids 3 against 3 and 9 compare 9 with null at index 1 and return
                // true.
                int maxCount = Math.Max(first.Count, second.Count);

                for (int index = 0; index < maxCount; index++)
                {
                    long? firstId = first.ElementAtOrDefault(index)?.Id;
                    long? secondId = second.ElementAtOrDefault(index)?.Id;

                    if (firstId != secondId)
                    {
                        hasDifferences = true;
                        break;
                    }
                }
            }

            return hasDifferences;
        }

        /// <summary>
        /// With the term empty, OnSearchLocations marks every location visible, because each Text
        /// contains the empty string.
        /// </summary>
        private void OnClearLocationsSearchClick()
        {
            SearchTermLocations = string.Empty;
            OnSearchLocations();
        }

        private void OnClearSourcesSearchClick()
        {
            SearchTermSources = string.Empty;
            OnSearchSources();
        }

        /// <summary>
        /// Unlike the locations and sources versions, this one sets IsVisible on each assignee
        /// directly instead of calling the search method. The result is the same: every assignee
        /// becomes visible.
        /// </summary>
        private void OnClearAssigneesSearchClick()
        {
            SearchTermAssignees = string.Empty;
            foreach (var assignee in Assignees)
            {
                assignee.IsVisible = true;
            }
        }

        private void OnClearAssigneeCompaniesSearchClick()
        {
            SearchTermAssigneeCompanies = string.Empty;
            foreach (var assignee in AssigneeCompanies)
            {
                assignee.IsVisible = true;
            }
        }

        /// <summary>
        /// Case-insensitive substring match on the display text, done by lowering both sides. For
        /// example, the term "an" shows "Anna" and "Dan" and hides "Bob". Hidden items keep their
        /// IsChecked state.
        /// </summary>
        private void OnSearchAssignees()
        {
            string term = SearchTermAssignees.ToLower();

            foreach (var assignee in Assignees)
            {
                assignee.IsVisible = assignee.Text.ToLower().Contains(term);
            }
        }

        private void OnSearchAssigneeCompanies()
        {
            string term = SearchTermAssigneeCompanies.ToLower();

            foreach (var assignee in AssigneeCompanies)
            {
                assignee.IsVisible = assignee.Text.ToLower().Contains(term);
            }
        }

        private void OnSearchLocations()
        {
            string term = SearchTermLocations.ToLower();

            foreach (var location in Locations)
            {
                location.IsVisible = location.Text.ToLower().Contains(term);
            }
        }

        private void OnSearchSources()
        {
            string term = SearchTermSources.ToLower();

            foreach (var source in Sources)
            {
                source.IsVisible = source.Text.ToLower().Contains(term);
            }
        }

        private void OnSearchTrades()
        {
            string term = SearchTermTrades.ToLower();

            foreach (var trade in Trades)
            {
                trade.IsVisible = trade.Text.ToLower().Contains(term);
            }
        }

        /// <summary>
        /// Keeps the due-date range ordered. When the start falls after the end, for example a
        /// start on day 10 and an end on day 5, the end is moved to day 10. A range with either
        /// bound null is left as is.
        /// </summary>
        private void OnDueDateClick()
        {
            if (DueDateStart.HasValue &&
                DueDateEnd.HasValue &&
                DateTime.Compare(DueDateStart.Value, DueDateEnd.Value) > 0)
            {
                DueDateEnd = DueDateStart;
            }
        }

        /// <summary>
        /// The same ordering rule as OnDueDateClick, applied to the created-at range.
        /// </summary>
        private void OnCreatedAtClick()
        {
            if (CreatedAtStart.HasValue &&
                CreatedAtEnd.HasValue &&
                DateTime.Compare(CreatedAtStart.Value, CreatedAtEnd.Value) > 0)
            {
                CreatedAtEnd = CreatedAtStart;
            }
        }

        /// <summary>
        /// The checkbox binding has already changed IsChecked, so only the count notification is
        /// left to raise. The other section click handlers follow the same pattern.
        /// </summary>
        private void OnIssueTypeClick()
        {
            NotifyPropertyChanged(nameof(CountIssueTypesChecked));
        }

        /// <summary>
        /// With IsIncludeSublocations on, clicking a location checks all of its descendants. This
        /// runs whether the click checked or unchecked the location itself, and it never unchecks
        /// anything.
        /// </summary>
        private void OnLocationClick(FiltersViewItemModel<CoordinationIssueFilterItem> location)
        {
            if (IsIncludeSublocations)
            {
                RecursivelyCheckSublocations(location.Data.Id);
            }

            NotifyPropertyChanged(nameof(CountLocationsChecked));
        }

        private void OnPriorityClick()
        {
            NotifyPropertyChanged(nameof(CountPrioritiesChecked));
        }

        private void OnSourceClick()
        {
            NotifyPropertyChanged(nameof(CountSourcesChecked));
        }

        private void OnStatusClick()
        {
            NotifyPropertyChanged(nameof(CountStatusesChecked));
        }

        private void OnTradeClick()
        {
            NotifyPropertyChanged(nameof(CountTradesChecked));
        }

        /// <summary>
        /// Walks the child map depth first, checking each descendant that has an entry in
        /// Locations. Ids without a Locations entry, such as locations the filter list did not
        /// deliver, are still walked so their own children get checked. For example, with 1 having
        /// child 2 and 2 having child 3, a call for 1 checks 2, then 3. An id with no entry in
        /// _sublocations stops the walk.
        /// </summary>
        private void RecursivelyCheckSublocations(long locationId)
        {
            if (!_sublocations.ContainsKey(locationId))
            {
                return;
            }

            foreach (long subLocationId in _sublocations[locationId])
            {
                var location = Locations.FirstOrDefault(a => a.Data.Id == subLocationId);
                if (location != null)
                {
                    location.IsChecked = true;
                }

                RecursivelyCheckSublocations(subLocationId);
            }
        }

        private void OnAssigneeClick()
        {
            NotifyPropertyChanged(nameof(CountAssigneesChecked));
        }

        private void OnAssigneeCompanyClick()
        {
            NotifyPropertyChanged(nameof(CountAssigneeCompaniesChecked));
        }

        /// <summary>
        /// The panel's checkboxes are left as edited. When the Filters view is shown again,
        /// RestorePreviousState puts back the sections that _previousFilter holds values for.
        /// _previousFilter may be null, which is published as is.
        /// </summary>
        private void OnCancelClick()
        {
            // If the user spins the widget away, sets some filters and "Cancels",
            // the previous filter is reapplied.
            PubSub.Instance.Publish(Notification.ApplyFilter, _previousFilter);

            PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
        }

        /// <summary>
        /// The Clear methods uncheck every item in one list and then raise that list's count
        /// notification. They do not touch expansion or search terms.
        /// </summary>
        private void ClearAssignees()
        {
            foreach (var data in Assignees)
            {
                data.IsChecked = false;
            }

            NotifyPropertyChanged(nameof(CountAssigneesChecked));
        }

        private void ClearAssigneeCompanies()
        {
            foreach (var data in AssigneeCompanies)
            {
                data.IsChecked = false;
            }

            NotifyPropertyChanged(nameof(CountAssigneeCompaniesChecked));
        }

        private void ClearIssueTypes()
        {
            foreach (var data in IssueTypes)
            {
                data.IsChecked = false;
            }

            NotifyPropertyChanged(nameof(CountIssueTypesChecked));
        }

        private void ClearLocations()
        {
            foreach (var data in Locations)
            {
                data.IsChecked = false;
            }

            NotifyPropertyChanged(nameof(CountLocationsChecked));
        }

        private void ClearPriorities()
        {
            foreach (var data in Priorities)
            {
                data.IsChecked = false;
            }

            NotifyPropertyChanged(nameof(CountPrioritiesChecked));
        }

        private void ClearSources()
        {
            foreach (var data in Sources)
            {
                data.IsChecked = false;
            }

            NotifyPropertyChanged(nameof(CountSourcesChecked));
        }

        private void ClearStatuses()
        {
            foreach (var data in Statuses)
            {
                data.IsChecked = false;
            }

            NotifyPropertyChanged(nameof(CountStatusesChecked));
        }

        private void ClearTrades()
        {
            foreach (var data in Trades)
            {
                data.IsChecked = false;
            }

            NotifyPropertyChanged(nameof(CountTradesChecked));
        }

        /// <summary>
        /// Checks the current BIM file's source. If the file is not yet in Sources, it is added at
        /// the top, checked. Without a BIM file, nothing happens and no notification is raised.
        /// </summary>
        private void ResetSourceDefaults()
        {
            if (_bimFile == null)
            {
                return;
            }

            var defaultSourceModel = Sources.FirstOrDefault(s => s.Data.Id == _bimFile.Id);
            if (defaultSourceModel != null)
            {
                defaultSourceModel.IsChecked = true;
            }
            else
            {
                // The entry added here has the same shape as the one OnGetFilterSources adds, with
                // the id as Key and the file name as both Value and Text, so later id lookups find
                // it.
                Sources.Insert(0, new FiltersViewItemModel<CoordinationIssueFilterItem>
                {
                    Data = new CoordinationIssueFilterItem
                    {
                        Id = _bimFile.Id,
                        Key = _bimFile.Id.ToString(),
                        Value = _bimFile.Name
                    },
                    IsChecked = true,
                    Text = _bimFile.Name
                });
            }

            NotifyPropertyChanged(nameof(CountSourcesChecked));
        }

        /// <summary>
        /// Restores the initial status pattern by Data value: closed unchecked, the other five
        /// checked. A status whose Data matches no case keeps its current check.
        /// </summary>
        private void ResetStatusDefaults()
        {
            foreach (var data in Statuses)
            {
                switch (data.Data)
                {
                    case "closed":
                        data.IsChecked = false;
                        break;
                    case "blocked":
                    case "moved_to_observation":
                    case "open":
                    case "ready_for_review":
                    case "unblocked":
                        data.IsChecked = true;
                        break;
                }
            }

            NotifyPropertyChanged(nameof(CountStatusesChecked));
        }

        private void ClearCreatedAt()
        {
            CreatedAtStart = null;
            CreatedAtEnd = null;
        }

        private void ClearDueDate()
        {
            DueDateStart = null;
            DueDateEnd = null;
        }

        /// <summary>
        /// When the Filters view is shown, this starts the loads behind the panel's lists. It then
        /// reapplies _previousFilter to the lists already held and re-reads field visibility. The
        /// list callbacks also restore after refilling, so the selections come back whichever
        /// happens first.
        /// </summary>
        public void ViewChange(PluginView view)
        {
            if (view == PluginView.Filters)
            {
                lazyLoader.LazyLoadAssigneeCompanies();
                lazyLoader.LazyLoadLocations();
                lazyLoader.LazyLoadTrades();
                lazyLoader.LazyLoadIssueAssignFilter();
                lazyLoader.LazyLoadIssueLocationFilter();
                lazyLoader.LazyLoadIssueSourceFilter();

                RestorePreviousState();
                QueryConfigurableFields();
            }
        }

        /// <summary>
        /// Rebuilds Assignees with a No Assignee entry of Id 0 first. Items whose Key does not
        /// parse as a long are dropped. Each kept item has its Id overwritten from the parsed Key,
        /// because ids are matched against Id when restoring. The success flag is not read.
        /// </summary>
        public void OnGetFilterAssignees(CoordinationIssueFilterItem[] items, bool success)
        {
            Assignees.Clear();

            Assignees.Add(new FiltersViewItemModel<CoordinationIssueFilterItem>
            {
                Text = Resources.NoAssignee,
                Data = new CoordinationIssueFilterItem { Id = 0 }
            });

            foreach (var item in items)
            {
                if (long.TryParse(item.Key, out long actualId))
                {
                    item.Id = actualId;
                    Assignees.Add(new FiltersViewItemModel<CoordinationIssueFilterItem>
                    {
                        Text = item.Value,
                        Data = item
                    });
                }
            }

            // Refilling replaced every item, so the previous filter's checks are put back on the
            // new items.
            RestoreAssignees();
        }

        /// <summary>
        /// Same shape as OnGetFilterAssignees: a No Location entry with Id 0 first, only items
        /// whose Key parses as a long, and Id set from the Key.
        /// </summary>
        public void OnGetFilterLocations(CoordinationIssueFilterItem[] items, bool success)
        {
            Locations.Clear();

            Locations.Add(new FiltersViewItemModel<CoordinationIssueFilterItem>
            {
                Text = Resources.NoLocation,
                Data = new CoordinationIssueFilterItem { Id = 0 }
            });

            foreach (var item in items)
            {
                if (long.TryParse(item.Key, out long actualId))
                {
                    item.Id = actualId;
                    var model = new FiltersViewItemModel<CoordinationIssueFilterItem>
                    {
                        Text = item.Value,
                        Data = item
                    };

                    Locations.Add(model);
                }
            }

            RestoreLocations();
        }

        /// <summary>
        /// Rebuilds Sources with the current BIM file's entry at the top. Items need a Key that
        /// parses as a long and a Value that is not blank. The success flag is not read.
        /// </summary>
        public void OnGetFilterSources(CoordinationIssueFilterItem[] items, bool success)
        {
            bool bimFileInList = false;

            Sources.Clear();

            foreach (var item in items)
            {
                if (long.TryParse(item.Key, out long actualId) && !string.IsNullOrWhiteSpace(item.Value))
                {
                    item.Id = actualId;
                    var model = new FiltersViewItemModel<CoordinationIssueFilterItem>
                    {
                        Text = item.Value,
                        Data = item
                    };

                    // Inserting at index 0 moves the BIM file's source ahead of the sources added
                    // before it in this loop.
                    if (_bimFile != null && _bimFile.Id == actualId)
                    {
                        bimFileInList = true;
                        Sources.Insert(0, model);
                    }
                    else
                    {
                        Sources.Add(model);
                    }
                }
            }

            // The BIM file did not come back from the source list, so an unchecked entry built
            // from the file is placed on top. RestoreSources then checks it if the previous filter
            // had it.
            if (bimFileInList == false && _bimFile != null)
            {
                Sources.Insert(0, new FiltersViewItemModel<CoordinationIssueFilterItem>
                {
                    Data = new CoordinationIssueFilterItem
                    {
                        Id = _bimFile.Id,
                        Key = _bimFile.Id.ToString(),
                        Value = _bimFile.Name
                    },
                    IsChecked = false,
                    Text = _bimFile.Name
                });
            }

            RestoreSources();
        }

        /// <summary>
        /// Rebuilds AssigneeCompanies, adding a No Company entry with Id -1 first unless an
        /// incoming company already uses -1. TrueForAll is true on an empty array, so an empty
        /// response still yields the No Company entry.
        /// </summary>
        public void OnGetAssigneeCompanies(VeldalinCompany[] assigneeCompanies, bool success)
        {
            AssigneeCompanies.Clear();

            if (Array.TrueForAll(assigneeCompanies, c => c.Id != -1))
            {
                AssigneeCompanies.Add(new FiltersViewItemModel<VeldalinCompany>
                {
                    Text = Resources.NoCompany,
                    Data = new VeldalinCompany { Id = -1, Name = "No Company" }
                });
            }

            foreach (var assigneeCompany in assigneeCompanies)
            {
                AssigneeCompanies.Add(new FiltersViewItemModel<VeldalinCompany>
                {
                    Text = assigneeCompany.Name,
                    Data = assigneeCompany
                });
            }

            RestoreAssigneeCompanies();
        }

        /// <summary>
        /// Reacts only to a successful load whose id differs from the held file. When no file is
        /// held yet, _bimFile?.Id is null, which differs from any id, so the first load always
        /// resets. Loading the same file again keeps the user's filters.
        /// </summary>
        public void OnGetBimFile(BimFile bimFile, bool success)
        {
            if (success)
            {
                if (_bimFile?.Id != bimFile.Id)
                {
                    _bimFile = bimFile;
                    ResetAllFilters();
                }
            }
        }

        /// <summary>
        /// Rebuilds the parent-to-children map from the full location list. For example, a location
        /// 5 with parent 2 gives 2 the child 5 and gives 5 an empty list. A parent that is not in
        /// the list itself still gets a key, through its children.
        /// </summary>
        public void OnGetLocations(VeldalinLocation[] locations, bool success)
        {
            _sublocations.Clear();
            foreach (var location in locations)
            {
                if (location.ParentId != null)
                {
                    // The parent's key is created before the child is appended to it, so the
                    // append below always finds a list, even when the parent comes later in the
                    // array or never appears.
                    if (!_sublocations.ContainsKey((long)location.ParentId))
                    {
                        _sublocations.Add((long)location.ParentId, new List<long>());
                    }
                }

                if (!_sublocations.ContainsKey(location.Id))
                {
                    _sublocations.Add(location.Id, new List<long>());
                }

                if (location.ParentId != null)
                {
                    _sublocations[(long)location.ParentId].Add(location.Id);
                }
            }
        }

        /// <summary>
        /// Rebuilds Trades straight from the response, with no placeholder entry and no id parsing.
        /// HasTrades is then updated so the view can tell whether any trades exist.
        /// </summary>
        public void OnGetTrades(VeldalinTrade[] trades, bool success)
        {
            Trades.Clear();
            foreach (var trade in trades)
            {
                Trades.Add(new FiltersViewItemModel<VeldalinTrade>
                {
                    Text = trade.Name,
                    Data = trade
                });
            }

            HasTrades = Trades.Count != 0;

            RestoreTrades();
        }

        /// <summary>
        /// Same rule as OnGetBimFile: only a successful post with a new file id resets the panel
        /// and publishes the default filter.
        /// </summary>
        public void OnPostBimFile(BimFile bimFile, bool success)
        {
            if (success)
            {
                if (_bimFile?.Id != bimFile.Id)
                {
                    _bimFile = bimFile;
                    ResetAllFilters();
                }
            }
        }

        /// <summary>
        /// Copies _previousFilter back onto every section. Each Restore method leaves its section
        /// alone when the previous filter has nothing for it.
        /// </summary>
        private void RestorePreviousState()
        {
            RestoreAssignees();
            RestoreAssigneeCompanies();
            RestoreCreatedAt();
            RestoreDueDate();
            RestoreIssueTypes();
            RestoreLocations();
            RestorePriorities();
            RestoreSources();
            RestoreStatuses();
            RestoreTrades();
        }

        /// <summary>
        /// Returns early when the previous filter has no assignees. In that case the current checks
        /// stay as they are instead of being cleared. Otherwise each assignee is checked exactly
        /// when its Id appears in the previous filter, and the section opens if anything ended up
        /// checked.
        /// </summary>
        private void RestoreAssignees()
        {
            if (_previousFilter?.Assignees == null || _previousFilter.Assignees.Count == 0 || Assignees == null)
            {
                return;
            }

            foreach (var assignee in Assignees)
            {
                var checkedAssignee = _previousFilter.Assignees.Find(
                    previouslyCheckedAssignee => assignee.Data.Id.Equals(previouslyCheckedAssignee.Id));
                assignee.IsChecked = checkedAssignee != null;
            }

            NotifyPropertyChanged(nameof(CountAssigneesChecked));

            IsAssigneesExpanded = CountAssigneesChecked > 0;
        }

        /// <summary>
        /// Matches companies by Id, including the No Company entry with Id -1, and opens the
        /// section when any company is checked.
        /// </summary>
        private void RestoreAssigneeCompanies()
        {
            if (_previousFilter?.AssigneeCompanies == null || _previousFilter.AssigneeCompanies.Count == 0 || AssigneeCompanies == null)
            {
                return;
            }

            foreach (var assigneeCompany in AssigneeCompanies)
            {
                var checkedCompany = _previousFilter.AssigneeCompanies.Find(
                    previouslyCheckedCompany => assigneeCompany.Data.Id.Equals(previouslyCheckedCompany.Id));
                assigneeCompany.IsChecked = checkedCompany != null;
            }

            NotifyPropertyChanged(nameof(CountAssigneeCompaniesChecked));

            IsAssigneeCompaniesExpanded = CountAssigneeCompaniesChecked > 0;
        }

        /// <summary>
        /// Issue types are matched by their string Data, so a previous value missing from the fixed
        /// list simply checks nothing.
        /// </summary>
        private void RestoreIssueTypes()
        {
            if (_previousFilter?.IssueTypes == null || _previousFilter.IssueTypes.Count == 0 || IssueTypes == null)
            {
                return;
            }

            foreach (var issueType in IssueTypes)
            {
                issueType.IsChecked = _previousFilter.IssueTypes.Contains(issueType.Data);
            }

            NotifyPropertyChanged(nameof(CountIssueTypesChecked));

            IsIssueTypesExpanded = CountIssueTypesChecked > 0;
        }

        /// <summary>
        /// Matches locations by Id, including the No Location entry with Id 0. Sublocations are not
        /// expanded here, only the ids stored in the filter are checked.
        /// </summary>
        private void RestoreLocations()
        {
            if (_previousFilter?.Locations == null || _previousFilter.Locations.Count == 0 || Locations == null)
            {
                return;
            }

            foreach (var location in Locations)
            {
                var checkedLocation = _previousFilter.Locations.Find(
                    previouslyCheckedLocation => location.Data.Id.Equals(previouslyCheckedLocation.Id));
                location.IsChecked = checkedLocation != null;
            }

            NotifyPropertyChanged(nameof(CountLocationsChecked));

            IsLocationsExpanded = CountLocationsChecked > 0;
        }

        private void RestorePriorities()
        {
            if (_previousFilter?.Priorities == null || _previousFilter.Priorities.Count == 0 || Priorities == null)
            {
                return;
            }

            foreach (var priority in Priorities)
            {
                priority.IsChecked = _previousFilter.Priorities.Contains(priority.Data);
            }

            NotifyPropertyChanged(nameof(CountPrioritiesChecked));

            IsPrioritiesExpanded = CountPrioritiesChecked > 0;
        }

        /// <summary>
        /// Sources are matched by Id. The BIM file entry added by OnGetFilterSources or
        /// ResetSourceDefaults is checked only if its id was in the previous filter.
        /// </summary>
        private void RestoreSources()
        {
            if (_previousFilter?.Sources == null || _previousFilter.Sources.Count == 0 || Sources == null)
            {
                return;
            }

            foreach (var source in Sources)
            {
                source.IsChecked = _previousFilter.Sources.Exists(s => s.Id == source.Data.Id);
            }

            NotifyPropertyChanged(nameof(CountSourcesChecked));

            IsSourcesExpanded = CountSourcesChecked > 0;
        }

        /// <summary>
        /// Matches statuses by Data string. When the previous filter had no statuses, for example
        /// after an Apply with nothing selected, the current checks are kept.
        /// </summary>
        private void RestoreStatuses()
        {
            if (_previousFilter?.Statuses == null || _previousFilter.Statuses.Count == 0 || Statuses == null)
            {
                return;
            }

            foreach (var status in Statuses)
            {
                status.IsChecked = _previousFilter.Statuses.Contains(status.Data);
            }

            NotifyPropertyChanged(nameof(CountStatusesChecked));

            IsStatusesExpanded = CountStatusesChecked > 0;
        }

        /// <summary>
        /// Returns early when both bounds are null, which includes a null _previousFilter, since
        /// both ?. reads then give null. Reaching the assignments therefore means _previousFilter
        /// is set. A single set bound is copied with the other as null, and the section opens.
        /// </summary>
        private void RestoreCreatedAt()
        {
            if (_previousFilter?.CreatedAtStart == null && _previousFilter?.CreatedAtEnd == null)
            {
                return;
            }

            CreatedAtStart = _previousFilter.CreatedAtStart;
            CreatedAtEnd = _previousFilter.CreatedAtEnd;

            IsCreatedAtExpanded = true;
        }

        /// <summary>
        /// Same rule as RestoreCreatedAt, applied to the due-date range.
        /// </summary>
        private void RestoreDueDate()
        {
            if (_previousFilter?.DueDateStart == null && _previousFilter?.DueDateEnd == null)
            {
                return;
            }

            DueDateStart = _previousFilter.DueDateStart;
            DueDateEnd = _previousFilter.DueDateEnd;

            IsDueDateExpanded = true;
        }

        /// <summary>
        /// Trades are matched by Id against the previous filter, and the section opens when any
        /// trade is checked.
        /// </summary>
        private void RestoreTrades()
        {
            if (_previousFilter?.Trades == null || _previousFilter.Trades.Count == 0 || Trades == null)
            {
                return;
            }

            foreach (var trade in Trades)
            {
                var checkedTrade = _previousFilter.Trades.Find(
                    previouslyCheckedTrade => trade.Data.Id.Equals(previouslyCheckedTrade.Id));
                trade.IsChecked = checkedTrade != null;
            }

            NotifyPropertyChanged(nameof(CountTradesChecked));

            IsTradesExpanded = CountTradesChecked > 0;
        }

        /// <summary>
        /// Reads each field's Visible flag into the matching visibility property. It runs from the
        /// constructor, on each switch to the Filters view, and on each field-set change.
        /// </summary>
        private void QueryConfigurableFields()
        {
            try
            {
                var coordinationIssueFields = _configurableFieldSetsManager.GetCoordinationIssueFields();
                IsAssigneeVisible = coordinationIssueFields.Assignee.Visible;
                IsDueDateVisible = coordinationIssueFields.DueDate.Visible;
                IsIssueTypeVisible = coordinationIssueFields.IssueType.Visible;
                IsLocationVisible = coordinationIssueFields.Location.Visible;
                IsPriorityVisible = coordinationIssueFields.Priority.Visible;
                IsTradeVisible = coordinationIssueFields.Trade.Visible;

                // Removing the handler before adding it keeps exactly one subscription, however
                // often this method runs.
                _configurableFieldSetsManager.ConfigurableFieldSetsChanged -= OnConfigurableFieldSetsChanged;
                _configurableFieldSetsManager.ConfigurableFieldSetsChanged += OnConfigurableFieldSetsChanged;
            }
            catch (KeyNotFoundException ex)
            {
                // A missing field is logged and not rethrown. Flags set before the failing read
                // keep their new values, the rest keep their old ones, and the change subscription
                // is not made on that call.
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Any change to the field sets re-reads visibility, so sections show or hide without
        /// reopening the view.
        /// </summary>
        private void OnConfigurableFieldSetsChanged(object sender, EventArgs e)
        {
            QueryConfigurableFields();
        }
    }
}
