/*
 * Holds the lookup lists and the activity feed behind a coordination issue form, and requests each
 * list only when it is first needed. Each LazyLoad method returns early if its list is already
 * loaded or if no BIM file with a project is set. Otherwise it sets a loaded flag and a bindable
 * Loading flag, then asks a mediator for the data using the BIM file's company, project and
 * sometimes file ids. The On… handler for the same list clears the Loading flag, resets the loaded
 * flag on failure so a later call retries, and refills the observable collection. A new or changed
 * BIM file resets most flags and lists, and AddActivity merges incoming feed items so that
 * temporary comments are replaced and the activity count label stays current.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Comparers;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using Veldalin.Vdc.Utilities.Subscribers;
using Mention = Veldalin.Vdc.Utilities.VeldalinApiObjects.Mention;

namespace Veldalin.Vdc.Navisworks.Helpers;

/// <summary>Coordination (issues) form lazy-loading.</summary>
public sealed class LazyLoader
    : BindableBase, ILazyLoader, IAddActivity, IFileNameChanged, IOnDeleteBimLevel, IOnDeleteComment, IOnGetAssignees,
        IOnGetAssigneeCompanies, IOnGetBimFile, IOnGetBimModels, IOnGetBimLevels, IOnGetBimViewFolders, IOnGetDrawings,
        IOnGetDrawingAreas, IOnGetFilterAssignees, IOnGetFilterLocations, IOnGetFilterSources, IOnGetIssueFeed,
        IOnGetLocations, IOnGetMentionableUsers, IOnGetObservationAssignees, IOnGetObservationTypes, IOnGetRfiManagers,
        IOnGetRfis, IOnGetTrades, IOnGetUser, IOnPatchBimLevel, IOnPatchComment, IOnPostBimFile, IOnPostBimLevel,
        IOnPostComment, IOnSelectFeed
{
    /// <summary>
    /// Loaded flags are set when a request starts, not when data arrives, so repeated LazyLoad
    /// calls during an in-flight request send nothing. They become false again on a failed result
    /// or when the BIM file changes. The three filter flags have no matching Loading property.
    /// </summary>
    private bool _loadedAssignees, _loadedAssigneeCompanies, _loadedAssigneesFilter, _loadedLocationsFilter,
        _loadedSourcesFilter;

    private bool _loadedBimLevels;

    private bool _loadedBimModels, _loadedBimViewFolders, _loadedDrawingAreas, _loadedDrawings, _loadedLocations;

    private bool _loadedObservationAssignees, _loadedObservationTypes, _loadedMentionableUsers;

    private bool _loadedRfiManagers, _loadedRfis, _loadedTrades;

    /// <summary>
    /// Backing fields for the bindable Loading properties. Each is true from the moment a request
    /// is sent until its result handler runs, whether or not the request succeeds.
    /// </summary>
    private bool _loadingAssignees, _loadingAssigneeCompanies, _loadingLocations, _loadingRfiManagers;
    private bool _loadingDrawingAreas, _loadingDrawings, _loadingRfis;
    private bool _loadingBimModels, _loadingBimLevels, _loadingBimViewFolders, _loadingObservationAssignees;
    private bool _loadingObservationTypes, _loadingMentionableUsers, _loadingTrades;

    /// <summary>
    /// Starts empty, and the constructor replaces it with the resource text so the tab shows a
    /// label before any activity is counted.
    /// </summary>
    private string _activityCountLabel = "";

    public LazyLoader()
    {
        // The null-coalesce keeps the label non-null if the resource lookup returns null.
        ActivityCountLabel = Resources.TabActivity ?? "";
    }

    /// <summary>Assignees list.</summary>
    public ObservableCollection<VeldalinUser> Assignees { get; } = new();

    /// <summary>Assignee companies list.</summary>
    public ObservableCollection<VeldalinCompany> AssigneeCompanies { get; } = new();

    /// <summary>Coordination issue's activities (comments, assignments, and changes).</summary>
    public ObservableCollection<VeldalinActivity> Activities { get; } = new();

    /// <summary>The collection of BIM levels for the current Navisworks model.</summary>
    public ObservableCollection<BimLevel> BimLevels { get; } = new();

    /// <summary>Available BIM 3D models in Veldalin.</summary>
    public ObservableCollection<BimModel> BimModels { get; } = new();

    /// <summary>Views folders for the BIM file.</summary>
    public ObservableCollection<BimViewFolder> BimViewFolders { get; } = new();

    /// <summary>The legacy (version 1.0) drawings list.</summary>
    public ObservableCollection<VeldalinDrawing> Drawings { get; } = new();

    /// <summary>The version 1.1 drawings list (when license is active). Use for drawings in the simple type ahead.</summary>
    public ObservableCollection<VeldalinDrawing> DrawingList { get; } = new();

    /// <summary>Drawing areas.</summary>
    public ObservableCollection<VeldalinDrawingArea> DrawingAreas { get; } = new();

    /// <summary>Locations list.</summary>
    public ObservableCollection<VeldalinLocation> Locations { get; } = new();

    /// <summary>Mentionable users list.</summary>
    public ObservableCollection<VeldalinUser> MentionableUsers { get; private set; } = new();

    /// <summary>Observation assignees list.</summary>
    public ObservableCollection<VeldalinObservationAssignee> ObservationAssignees { get; } = new();

    /// <summary>Observation types list.</summary>
    public ObservableCollection<VeldalinObservationType> ObservationTypes { get; } = new();

    /// <summary>RFI managers.</summary>
    public ObservableCollection<VeldalinRfiUser> RfiManagers { get; } = new();

    /// <summary>RFI list.</summary>
    public ObservableCollection<VeldalinRfi> Rfis { get; } = new();

    /// <summary>Trades list.</summary>
    public ObservableCollection<VeldalinTrade> Trades { get; } = new();

    /// <summary>Assignees loading status.</summary>
    public bool LoadingAssignees
    {
        get => _loadingAssignees;
        // The value is stored through the base class's SetField so bindings can observe the
        // change. Every Loading property below follows this same pattern.
        set => SetField(ref _loadingAssignees, value);
    }

    public bool LoadingAssigneeCompanies
    {
        get => _loadingAssigneeCompanies;
        set => SetField(ref _loadingAssigneeCompanies, value);
    }

    public bool LoadingLocations
    {
        get => _loadingLocations;
        set => SetField(ref _loadingLocations, value);
    }

    public bool LoadingRfiManagers
    {
        get => _loadingRfiManagers;
        set => SetField(ref _loadingRfiManagers, value);
    }

    public bool LoadingDrawingAreas
    {
        get => _loadingDrawingAreas;
        set => SetField(ref _loadingDrawingAreas, value);
    }

    public bool LoadingDrawings
    {
        get => _loadingDrawings;
        set => SetField(ref _loadingDrawings, value);
    }

    public bool LoadingRfis
    {
        get => _loadingRfis;
        set => SetField(ref _loadingRfis, value);
    }

    public bool LoadingBimModels
    {
        get => _loadingBimModels;
        set => SetField(ref _loadingBimModels, value);
    }

    public bool LoadingBimLevels
    {
        get => _loadingBimLevels;
        set => SetField(ref _loadingBimLevels, value);
    }

    public bool LoadingBimViewFolders
    {
        get => _loadingBimViewFolders;
        set => SetField(ref _loadingBimViewFolders, value);
    }

    public bool LoadingObservationAssignees
    {
        get => _loadingObservationAssignees;
        set => SetField(ref _loadingObservationAssignees, value);
    }

    public bool LoadingObservationTypes
    {
        get => _loadingObservationTypes;
        set => SetField(ref _loadingObservationTypes, value);
    }

    public bool LoadingMentionableUsers
    {
        get => _loadingMentionableUsers;
        set => SetField(ref _loadingMentionableUsers, value);
    }

    public bool LoadingTrades
    {
        get => _loadingTrades;
        set => SetField(ref _loadingTrades, value);
    }

    public string ActivityCountLabel
    {
        get => _activityCountLabel;
        set => SetField(ref _activityCountLabel, value);
    }

    /// <summary>Current BIM file.</summary>
    public BimFile BimFile { get; private set; }

    /// <summary>This currently selected coordination issue.</summary>
    public CoordinationIssue CurrentIssue { get; set; }

    /// <summary>Current user logged in</summary>
    public VeldalinUser CurrentUser { get; set; }

    /// <summary>
    /// True when there is no BIM file or its ProjectId is 0. Every LazyLoad method checks this
    /// first, so no request is sent without company and project ids.
    /// </summary>
    public bool BimFileNotAssociatedToProject => BimFile == null || BimFile?.ProjectId == 0;

    /// <summary>Lazy-loads a list of company assignees.</summary>
    public void LazyLoadAssignees()
    {
        if (_loadedAssignees || BimFileNotAssociatedToProject) return;
        // The flag is set before the request, so a second call made while this one is pending
        // returns at the guard. OnGetAssignees sets the flag back to false if the request fails.
        _loadedAssignees = true;
        LoadingAssignees = true;
        new IssuesMediator().GetAssignees(BimFile.CompanyId, BimFile.ProjectId);
    }

    /// <summary>Lazy-loads a list of company assignee companies.</summary>
    public void LazyLoadAssigneeCompanies()
    {
        if (_loadedAssigneeCompanies || BimFileNotAssociatedToProject) return;
        _loadedAssigneeCompanies = true;
        LoadingAssigneeCompanies = true;
        // The assignee companies request also passes the BIM file id. This flag is additionally
        // reset by RefreshCoordinationIssueFilter.
        new IssuesMediator().GetAssigneeCompanies(BimFile.CompanyId, BimFile.ProjectId, BimFile.Id);
    }

    /// <summary>Lazy-loads a list of BIM levels in the current BIM file.</summary>
    public void LazyLoadBimLevels()
    {
        if (_loadedBimLevels || BimFileNotAssociatedToProject) return;
        _loadedBimLevels = true;
        LoadingBimLevels = true;
        new BimLevelsMediator().GetBimLevels(BimFile.CompanyId, BimFile.ProjectId, BimFile.Id);
    }

    /// <summary>Lazy-loads a list of BIM models available</summary>
    public void LazyLoadBimModels()
    {
        if (_loadedBimModels || BimFileNotAssociatedToProject) return;
        _loadedBimModels = true;
        LoadingBimModels = true;
        new BimModelsMediator().GetBimModels(BimFile.CompanyId, BimFile.ProjectId, BimFile.Id);
    }

    /// <summary>Lazy-loads a list of view folders</summary>
    public void LazyLoadBimViewFolders()
    {
        if (_loadedBimViewFolders || BimFileNotAssociatedToProject) return;
        _loadedBimViewFolders = true;
        LoadingBimViewFolders = true;
        new BimViewFoldersMediator().GetBimViewFolders(BimFile.CompanyId, BimFile.ProjectId, BimFile.Id);
    }

    /// <summary>Lazy-loads a list of drawings.</summary>
    public void LazyLoadDrawings()
    {
        // Unlike the other loaders, this one does not set _loadedDrawings before sending. The flag
        // is set only by OnGetDrawings after a successful non-null result, so calls made while a
        // request is pending send further requests.
        if (_loadedDrawings || BimFileNotAssociatedToProject) return;
        LoadingDrawings = true;
        // The third argument here is -1, where the file-scoped requests pass BimFile.Id.
        new DrawingsMediator().GetDrawings(BimFile.CompanyId, BimFile.ProjectId, -1);
    }

    /// <summary>Lazy-loads a list of drawing areas.</summary>
    public void LazyLoadDrawingAreas()
    {
        if (_loadedDrawingAreas || BimFileNotAssociatedToProject) return;
        _loadedDrawingAreas = true;
        LoadingDrawingAreas = true;
        new DrawingsMediator().GetDrawingAreas(BimFile.CompanyId, BimFile.ProjectId);
    }

    /// <summary>Lazy-loads a list of locations.</summary>
    public void LazyLoadLocations()
    {
        if (_loadedLocations || BimFileNotAssociatedToProject) return;
        _loadedLocations = true;
        LoadingLocations = true;
        new LocationsMediator().GetLocations(BimFile.CompanyId, BimFile.ProjectId);
    }

    /// <summary>Lazy-loads a list of mentionable users.</summary>
    public void LazyLoadMentionableUsers()
    {
        if (_loadedMentionableUsers || BimFileNotAssociatedToProject) return;
        _loadedMentionableUsers = true;
        LoadingMentionableUsers = true;
        new CommentsMediator().GetMentionableUsers(BimFile.CompanyId, BimFile.ProjectId);
    }

    /// <summary>Lazy-loads observation assignees.</summary>
    public void LazyLoadObservationAssignees()
    {
        if (_loadedObservationAssignees || BimFileNotAssociatedToProject) return;
        _loadedObservationAssignees = true;
        LoadingObservationAssignees = true;
        // The returned task is not awaited. IgnoreExceptions is applied to it, so this method
        // returns at once and the result comes back through OnGetObservationAssignees.
        new ObservationsMediator().GetObservationAssigneesAsync(BimFile.CompanyId, BimFile.ProjectId).IgnoreExceptions();
    }

    /// <summary>Lazy-loads observation types.</summary>
    public void LazyLoadObservationTypes()
    {
        if (_loadedObservationTypes || BimFileNotAssociatedToProject) return;
        _loadedObservationTypes = true;
        LoadingObservationTypes = true;
        // Same fire-and-forget pattern as the observation assignees; the types arrive through
        // OnGetObservationTypes.
        new ObservationsMediator().GetObservationTypesAsync(BimFile.CompanyId, BimFile.ProjectId).IgnoreExceptions();
    }

    /// <summary>Lazy-loads a list of trades.</summary>
    public void LazyLoadTrades()
    {
        if (_loadedTrades || BimFileNotAssociatedToProject) return;
        _loadedTrades = true;
        LoadingTrades = true;
        // Trades are requested by company only, but the guard still requires a project to be set.
        new CompaniesMediator().GetTrades(BimFile.CompanyId);
    }

    /// <summary>Lazy-loads a list of issue assignee companies filters.</summary>
    public void LazyLoadIssueAssignFilter()
    {
        if (_loadedAssigneesFilter || BimFileNotAssociatedToProject) return;
        _loadedAssigneesFilter = true;
        // The filter loaders set no Loading property. Their handlers do not store the returned
        // items; they only reset the flag when the request fails.
        new IssuesMediator().FilterIssueAssignee(BimFile.CompanyId, BimFile.ProjectId, BimFile.Id);
    }

    /// <summary>Lazy-loads a list of issue location flters.</summary>
    public void LazyLoadIssueLocationFilter()
    {
        if (_loadedLocationsFilter || BimFileNotAssociatedToProject) return;
        _loadedLocationsFilter = true;
        new IssuesMediator().FilterIssueLocation(BimFile.CompanyId, BimFile.ProjectId, BimFile.Id);
    }

    /// <summary>Lazy-loads a list of issue source filters.</summary>
    public void LazyLoadIssueSourceFilter()
    {
        if (_loadedSourcesFilter || BimFileNotAssociatedToProject) return;
        _loadedSourcesFilter = true;
        // The source filter request omits the BIM file id, while the assignee and location filter
        // requests include it.
        new IssuesMediator().FilterIssueSource(BimFile.CompanyId, BimFile.ProjectId);
    }

    /// <summary>Lazy-loads a list of RFI managers.</summary>
    public void LazyLoadRfiManagers()
    {
        if (_loadedRfiManagers || BimFileNotAssociatedToProject) return;
        _loadedRfiManagers = true;
        LoadingRfiManagers = true;
        new RfiMediator().GetRfiManagers(BimFile.CompanyId, BimFile.ProjectId);
    }

    /// <summary>Lazy-loads a list of RFIs.</summary>
    public void LazyLoadRfis()
    {
        if (_loadedRfis || BimFileNotAssociatedToProject) return;
        _loadedRfis = true;
        LoadingRfis = true;
        new RfiMediator().GetRfis(BimFile.CompanyId, BimFile.ProjectId);
    }

    public void OnGetLocations(VeldalinLocation[] locations, bool success)
    {
        // The Loading flag is cleared on both success and failure.
        LoadingLocations = false;
        // On failure the loaded flag is reset so the next LazyLoadLocations call retries.
        if (!success) _loadedLocations = false;
        // The list is emptied even on failure, so a failed load leaves it empty rather than stale.
        // A null array returns after the clear.
        Locations.Clear();
        if (locations == null) return;
        foreach (var loc in locations) Locations.Add(loc);
    }

    /// <summary>Updates the drawings list.</summary>
    public void OnGetDrawings(VeldalinDrawing[] drawings, bool success, bool areaEnable)
    {
        // Unlike locations, a failed drawings result returns before clearing, so the previous
        // DrawingList contents remain visible.
        LoadingDrawings = false;
        if (!success)
        {
            _loadedDrawings = false;
            return;
        }

        // Results go into DrawingList, not Drawings.
        DrawingList.Clear();
        if (drawings == null) return;
        foreach (var drawing in drawings)
        {
            // The display name is composed from number and title; for example, number "A101" and
            // title "Plan" become "A101 - Plan".
            drawing.Name = drawing.Number + " - " + drawing.Title;
            DrawingList.Add(drawing);
        }

        // This line is reached only when drawings is non-null. A null array returns earlier and
        // leaves the flag unset, so the next LazyLoadDrawings call requests again.
        _loadedDrawings = true;
    }

    /// <summary>Updates the drawing areas list.</summary>
    public void OnGetDrawingAreas(VeldalinDrawingArea[] areas, bool success)
    {
        LoadingDrawingAreas = false;
        // As with drawings, a failure keeps the existing DrawingAreas items and only allows a
        // retry.
        if (!success)
        {
            _loadedDrawingAreas = false;
            return;
        }

        DrawingAreas.Clear();
        if (areas == null) return;
        foreach (var area in areas) DrawingAreas.Add(area);
    }

    /// <summary>Reloads the RFI managers list</summary>
    /// <param name="users">List of RFI managers.</param>
    /// <param name="success">Success flag.</param>
    public void OnGetRfiManagers(VeldalinRfiUser[] users, bool success)
    {
        LoadingRfiManagers = false;
        // Same pattern as locations: the flag is reset on failure and the list is cleared
        // regardless of the outcome.
        if (!success) _loadedRfiManagers = false;
        RfiManagers.Clear();
        if (users == null) return;
        foreach (var user in users) RfiManagers.Add(user);
    }

    /// <summary>Reloads the RFIs list</summary>
    /// <param name="rfis">List of RFIs.</param>
    /// <param name="success">Success flag.</param>
    public void OnGetRfis(VeldalinRfi[] rfis, bool success)
    {
        LoadingRfis = false;
        if (!success) _loadedRfis = false;
        Rfis.Clear();
        if (rfis == null) return;
        foreach (var rfi in rfis) Rfis.Add(rfi);
    }

    public void OnGetAssignees(VeldalinUser[] assignees, bool success)
    {
        LoadingAssignees = false;
        if (!success) _loadedAssignees = false;
        Assignees.Clear();
        if (assignees == null) return;
        foreach (var assignee in assignees) Assignees.Add(assignee);
    }

    public void OnGetAssigneeCompanies(VeldalinCompany[] assigneeCompanies, bool success)
    {
        LoadingAssigneeCompanies = false;
        if (!success) _loadedAssigneeCompanies = false;
        AssigneeCompanies.Clear();
        if (assigneeCompanies == null) return;
        foreach (var assigneeCompany in assigneeCompanies) AssigneeCompanies.Add(assigneeCompany);
    }

    public void OnGetBimFile(BimFile bimFile, bool success)
    {
        // A failed fetch leaves the current BIM file and every loaded list untouched.
        if (!success) return;

        // The file is replaced and lists unloaded only when none is set yet or the id differs. A
        // result with the same id keeps the existing BimFile object and all loaded data.
        if (BimFile == null || bimFile.Id != BimFile.Id)
        {
            BimFile = bimFile;
            UnloadLazyLoader();
        }
    }

    public void OnGetBimModels(BimModel[] bimModels, bool success)
    {
        LoadingBimModels = false;
        if (!success) _loadedBimModels = false;
        BimModels.Clear();
        if (bimModels == null) return;
        foreach (var bimModel in bimModels)
        {
            // Models without a current revision are dropped, so BimModels can hold fewer items
            // than were received.
            if (bimModel.CurrentRevision != null) BimModels.Add(bimModel);
        }
    }

    public void OnGetBimLevels(BimLevel[] bimLevels, bool success)
    {
        LoadingBimLevels = false;
        if (!success) _loadedBimLevels = false;
        BimLevels.Clear();

        if (bimLevels == null) return;

        // Scaling is applied to new BimLevel instances built from each received level, not to the
        // objects in the received array.
        var levels = bimLevels.Select((BimLevel level) => new BimLevel(level)).ToArray();

        // Elevations are treated as feet and converted to the active document's units. For a
        // document in metres the factor is 0.3048, so 10 ft becomes 3.048. This requires an active
        // document, and the factor is computed once per batch.
        var scale = UnitConversion.ScaleFactor(Units.Feet, Application.ActiveDocument.Units);
        foreach (var level in levels)
        {
            level.Elevation *= scale;
            BimLevels.Add(level);
        }
    }

    public void OnGetBimViewFolders(BimViewFolder[] bimViewFolders, bool success)
    {
        LoadingBimViewFolders = false;
        if (!success) _loadedBimViewFolders = false;
        BimViewFolders.Clear();
        if (bimViewFolders == null) return;
        foreach (var viewFolder in bimViewFolders) BimViewFolders.Add(viewFolder);
    }

    /// <summary>Updates the observation assignees list.</summary>
    public void OnGetObservationAssignees(List<VeldalinObservationAssignee> assignees, bool success)
    {
        LoadingObservationAssignees = false;
        if (!success) _loadedObservationAssignees = false;
        ObservationAssignees.Clear();
        if (assignees == null) return;
        // The received list is sorted in place with the comparer before it is copied, so the
        // caller's list is reordered as well.
        assignees.Sort(new VeldalinObservationAssigneeComparer());
        foreach (var assignee in assignees) ObservationAssignees.Add(assignee);
    }

    /// <summary>Updates the observation types list.</summary>
    public void OnGetObservationTypes(List<VeldalinObservationType> types, bool success)
    {
        LoadingObservationTypes = false;
        if (!success) _loadedObservationTypes = false;
        ObservationTypes.Clear();
        if (types == null) return;
        foreach (var type in types) ObservationTypes.Add(type);
    }

    public void OnGetTrades(VeldalinTrade[] trades, bool success)
    {
        LoadingTrades = false;
        if (!success) _loadedTrades = false;
        Trades.Clear();
        if (trades == null) return;
        foreach (var trade in trades) Trades.Add(trade);
    }

    public void OnPostBimLevel(BimLevel bimLevel, bool success)
    {
        // A failed POST adds nothing.
        if (!success) return;

        var newLevel = new BimLevel(bimLevel);

        // A created level gets the same feet-to-document-units conversion as fetched levels, then
        // is appended to the end of BimLevels.
        newLevel.Elevation *= UnitConversion.ScaleFactor(Units.Feet, Application.ActiveDocument.Units);
        BimLevels.Add(newLevel);
    }

    public void OnPatchBimLevel(BimLevel bimLevel, bool success)
    {
        if (!success) return;
        // Every entry whose Id matches is replaced with the scaled copy. If no entry matches, the
        // patched level is not added.
        var level = new BimLevel(bimLevel);
        var scale = UnitConversion.ScaleFactor(Units.Feet, Application.ActiveDocument.Units);
        for (var i = 0; i < BimLevels.Count; i++)
        {
            if (BimLevels[i].Id != level.Id) continue;
            level.Elevation *= scale;
            BimLevels[i] = level;
        }
    }

    /// <summary>
    ///     Callback for creating a new BIM file or updating an existing one.
    /// </summary>
    public void OnPostBimFile(BimFile bimFile, bool success)
    {
        // Unlike OnGetBimFile, a successful POST always replaces the file and unloads the lists,
        // even when the id is unchanged.
        if (!success) return;

        BimFile = bimFile;
        UnloadLazyLoader();
    }

    /// <summary>
    /// Resets loaded flags and clears lists that depend on the BIM file. BimLevels has its flag
    /// reset but its items stay until the next OnGetBimLevels clears them. Trades, mentionable
    /// users, observation assignees and observation types keep their data and flags.
    /// </summary>
    private void UnloadLazyLoader()
    {
        _loadedRfis = false;
        Rfis.Clear();
        _loadedAssignees = false;
        Assignees.Clear();
        // This resets the assignee-company and filter flags; the AssigneeCompanies list itself is
        // cleared on the next line.
        RefreshCoordinationIssueFilter();
        AssigneeCompanies.Clear();
        _loadedDrawingAreas = false;
        DrawingAreas.Clear();
        _loadedDrawings = false;
        Drawings.Clear();
        _loadedLocations = false;
        Locations.Clear();
        _loadedRfiManagers = false;
        RfiManagers.Clear();
        DrawingList.Clear();
        ClearBimModels();
        _loadedBimLevels = false;
        ClearBimViewFolders();
    }

    /// <summary>Clears the BIM models lazy loader.</summary>
    public void ClearBimModels()
    {
        // Resetting the flag together with clearing the list lets the next LazyLoadBimModels call
        // fetch the models again. The other public Clear methods follow the same pattern.
        _loadedBimModels = false;
        BimModels.Clear();
    }

    /// <summary>Clears the BIM levels lazy loader.</summary>
    public void ClearBimLevels()
    {
        _loadedBimLevels = false;
        BimLevels.Clear();
    }

    /// <summary>Clears the BIM View Folders lazy loader.</summary>
    public void ClearBimViewFolders()
    {
        _loadedBimViewFolders = false;
        BimViewFolders.Clear();
    }

    /// <summary>Clears the location drop down list.</summary>
    public void ClearLocations()
    {
        _loadedLocations = false;
        Locations.Clear();
    }

    public void OnDeleteBimLevel(long levelId, bool success)
    {
        if (!success) return;
        // Only the first level with a matching id is removed; the break also stops the loop, which
        // is needed because the collection was modified.
        for (var i = 0; i < BimLevels.Count; i++)
        {
            if (!BimLevels[i].Id.Equals(levelId)) continue;
            BimLevels.RemoveAt(i);
            break;
        }
    }

    public void OnGetUser(VeldalinUser user, bool success)
    {
        // A failed fetch keeps the previous CurrentUser. The comment setup methods read
        // CurrentUser.Id, so it must be set before any comment activity is added.
        if (success) CurrentUser = user;
    }

    /// <summary>Add a new activity item to the activities collection.</summary>
    /// <param name="activity">Activity</param>
    public void AddActivity(VeldalinActivity activity)
    {
        // Items to remove are collected here and removed after the loop, because removing from
        // Activities while enumerating it with foreach would invalidate the enumerator.
        var removeActivities = new List<VeldalinActivity>();
        // Activities are prepared by their Type string. An object whose Type is "comment" or
        // "assignment" but is not of the matching class makes the cast throw. Any other type is
        // merged without preparation.
        switch (activity.Type)
        {
            case "comment":
            {
                var comment = (ActivityComment)activity;
                SetupActivityComment(comment);
                break;
            }
            case "assignment":
            {
                var assignComment = (ActivityAssignment)activity;
                SetupActivityAssignment(assignComment);
                break;
            }
        }

        // Each existing item is checked in order, and the first match stops the loop. For any
        // item, a matching top-level Id is checked before the comment and assignment rules. An Id
        // of -1 marks a local temporary entry, which never matches by Id.
        VeldalinActivity updatedActivity = null;
        foreach (var item in Activities)
        {
            // Do updates for activities with IDs
            if (activity.Id != -1 && activity.Id == item.Id)
            {
                updatedActivity = item;
                break;
            }

            // Check for comment updates or to remove temp comments
            if (activity is ActivityComment comment)
            {
                // A comment matches an existing comment with the same Details.Id. This is how the
                // server copy of a comment replaces the temporary entry with Id -1 that
                // OnPostComment added.
                if (item is ActivityComment itemComment &&
                    comment.Details.Id == itemComment.Details.Id)
                {
                    updatedActivity = itemComment;
                    break;
                }
            }
            // Check for assignment update or to remove temp comments
            else if (activity is ActivityAssignment assignment)
            {
                //Remove any orphaned temporary comment
                if (item is ActivityComment itemComment &&
                    (assignment.Details.Comment?.Id ?? 0) != 0 &&
                    assignment.Details.Comment.Id == itemComment.Details.Id)
                {
                    // A standalone comment whose id equals the new assignment's comment id is
                    // scheduled for removal and the loop stops. The assignment is then appended as
                    // a new entry instead of replacing the comment.
                    removeActivities.Add(itemComment);
                    break;
                }

                // An assignment replaces an existing assignment that carries the same non-zero
                // comment id. Assignments whose comment id is null or 0 never match here.
                if (item is ActivityAssignment itemAssignment &&
                    (assignment.Details.Comment?.Id ?? 0) != 0 &&
                    assignment.Details.Comment.Id == itemAssignment.Details.Comment?.Id)
                {
                    updatedActivity = itemAssignment;
                    break;
                }
            }
        }

        foreach (var item in removeActivities)
            Activities.Remove(item);

        // A new entry is appended and the label recounted. A replacement keeps the item's position
        // and does not recount.
        if (updatedActivity == null)
        {
            Activities.Add(activity);
            UpdateActivityCountLabel();
        }
        else
        {
            // Removing and then inserting at the same index puts the new object in the old item's
            // place in bound views.
            var idx = Activities.IndexOf(updatedActivity);
            Activities.RemoveAt(idx);
            Activities.Insert(idx, activity);
        }
    }

    /// <summary>Updates the activity count tab label (comments + non-blank assignment comments).</summary>
    private void UpdateActivityCountLabel()
    {
        // Counts every comment plus each assignment whose comment body is not empty. For example,
        // two comments, one assignment with body "ok" and one assignment without a comment give 3,
        // and the label becomes the resource text followed by " (3)".
        var count = 0;
        foreach (var activity in Activities)
        {
            if (activity is ActivityComment)
                count++;
            else if (activity is ActivityAssignment a && !string.IsNullOrEmpty(a.Details.Comment?.Body))
                count++;
        }

        // A count of 0 shows the bare resource text with no number.
        ActivityCountLabel = count <= 0
            ? Resources.TabActivity ?? ""
            : string.Format("{0} ({1})", Resources.TabActivity, count);
    }

    /// <summary>Clears activities when issue filename changes.</summary>
    public void FileNameChanged()
    {
        // A file name change clears the whole feed and resets the label.
        ClearActivities();
    }

    /// <summary>Clears activity feed.</summary>
    public void ClearActivities()
    {
        Activities.Clear();
        UpdateActivityCountLabel();
    }

    /// <summary>Adds the coordination issue's activities and comments to the discussion.</summary>
    /// <param name="activities">Activities and comments.</param>
    /// <param name="success">Data retreived successfully.</param>
    public void OnSelectFeed(VeldalinActivity[] activities, bool success)
    {
        // This adds to the current feed without clearing it.
        if (!success || activities == null) return;
        // Items are merged into the existing feed without clearing it. AddActivity already
        // recounts when it appends an item; the recount after the loop also covers a batch that
        // only replaced items.
        foreach (var activity in activities) AddActivity(activity);
        UpdateActivityCountLabel();
    }

    /// <summary>Sets the "is mine" flag for the current user, and sets the "mention" names ready for display.</summary>
    /// <param name="activity">Feed activity.</param>
    private void SetupActivityComment(ActivityComment activity)
    {
        // Each mention is mapped to a VeldalinUser from its login information. When MentionedUsers
        // is null, the list passed on is also null.
        var mentionedUsers = activity.Details.MentionedUsers?.Select((Mention user) =>
        {
            return new VeldalinUser
            {
                Company = user.LoginInformation.CompanyName,
                Id = user.LoginInformation.UserId,
                Name = user.LoginInformation.Name,
                Login = user.LoginInformation.Login,
                MobilePhone = user.LoginInformation.MobilePhone,
                WorkPhone = user.LoginInformation.BusinessPhoneWithExtension
            };
        }).ToList();
        // Unlike the assignment path, Creator is not null-checked here, so comment activities need
        // a creator and a CurrentUser.
        activity.Details.IsOwner = activity.Details.Creator.Id == CurrentUser.Id;
        // With a null Attachments list the lifted comparison evaluates to false, so HasAttachments
        // becomes false. Viewpoints work the same way.
        activity.Details.HasAttachments = activity.Details.Attachments?.Count > 0;
        activity.Details.HasViewpoints = activity.Details.Viewpoints?.Count > 0;
        // The MentionableComment is built only when missing. Because Body is replaced below with
        // its display text, an activity processed again keeps the MentionableComment built from
        // its first body.
        if (activity.Details.MentionableComment == null)
            activity.Details.MentionableComment = new MentionableComment(activity.Details.Body, mentionedUsers);

        activity.Details.Body = activity.Details.MentionableComment.Text;
    }

    /// <summary>Sets the "is mine" flag for the current user, and sets the "mention" names ready for display.</summary>
    /// <param name="activity">Feed activity.</param>
    private void SetupActivityAssignment(ActivityAssignment activity)
    {
        // Assignments without a comment are left untouched and still take part in merging.
        if (activity.Details.Comment == null) return;
        var mentionedUsers = activity.Details.Comment.MentionedUsers?.Select((Mention user) =>
        {
            return new VeldalinUser
            {
                Company = user.LoginInformation.CompanyName,
                Id = user.LoginInformation.UserId,
                Name = user.LoginInformation.Name,
                Login = user.LoginInformation.Login,
                MobilePhone = user.LoginInformation.MobilePhone,
                WorkPhone = user.LoginInformation.BusinessPhoneWithExtension
            };
        }).ToList();
        // Each flag is set only when its source data exists; otherwise the flag keeps whatever
        // value it already had.
        if (activity.Details.Comment.Creator != null)
            activity.Details.Comment.IsOwner = activity.Details.Comment.Creator.Id == CurrentUser.Id;
        if (activity.Details.Comment.Attachments != null)
            activity.Details.Comment.HasAttachments = activity.Details.Comment.Attachments.Count > 0;
        if (activity.Details.Comment.Viewpoints != null)
            activity.Details.Comment.HasViewpoints = activity.Details.Comment.Viewpoints.Count > 0;

        if (activity.Details.Comment.MentionableComment == null)
            activity.Details.Comment.MentionableComment =
                new MentionableComment(activity.Details.Comment.Body, mentionedUsers);

        activity.Details.Comment.Body = activity.Details.Comment.MentionableComment.Text;
    }

    /// <summary>Remove an activity from the feed if the comment for the activity is not present.</summary>
    /// <param name="commentId">The activity's comment id.</param>
    private void RemoveActivityComment(long commentId)
    {
        foreach (var activity in Activities)
        {
            // Only ActivityComment entries with that Details.Id are removed, not assignments
            // carrying the same comment id. The break after removal is needed because the
            // collection has changed.
            if (activity is not ActivityComment comment || comment.Details.Id != commentId) continue;
            Activities.Remove(comment);
            UpdateActivityCountLabel();
            break;
        }
    }

    /// <summary>Removes an activity by id.</summary>
    /// <param name="activityId">The activity id to be deleted.</param>
    public void RemoveActivity(long activityId)
    {
        foreach (var activity in Activities)
        {
            // Matches on the top-level activity Id, so temporary entries, which all have Id -1,
            // are matched only by -1.
            if (activity.Id != activityId) continue;
            Activities.Remove(activity);
            UpdateActivityCountLabel();
            break;
        }
    }

    /// <summary>Processes response from PATCH comment update.</summary>
    /// <param name="comment">Successfully updated comment.</param>
    /// <param name="success">Successful comment update.</param>
    public void OnPatchComment(VeldalinComment comment, bool success)
    {
        if (!success) return;
        foreach (var feedItem in Activities)
        {
            // The body of the first matching comment is replaced in place with the server text,
            // without mention processing, and its awaiting flag is cleared. Its MentionableComment
            // is left as it was.
            if (feedItem is not ActivityComment activityComment) continue;
            if (activityComment.Details.Id != comment.Id) continue;
            activityComment.Details.Body = comment.Body;
            activityComment.IsAwaitingLoad = false;
            break;
        }
    }

    /// <summary>Replaces the feed with the latest coordination issue's activities.</summary>
    /// <param name="activities">Retrieved activities.</param>
    /// <param name="success">Successful request.</param>
    public void OnGetIssueFeed(VeldalinActivity[] activities, bool success)
    {
        // The success flag is not checked: the feed is cleared on every call. With a null array
        // the feed stays empty and the label is not recounted.
        Activities.Clear();
        if (activities == null) return;
        foreach (var feedItem in activities)
            AddActivity(feedItem);
        // The collection reference does not change here, but a property notification is still
        // raised for Activities.
        NotifyPropertyChanged("Activities");
    }

    public void OnGetMentionableUsers(VeldalinUser[] users, bool success)
    {
        LoadingMentionableUsers = false;
        if (!success) _loadedMentionableUsers = false;
        // With null users, including on failure, the existing list is kept.
        if (users == null) return;
        // A new collection sorted by Name replaces the old one. The property has a private
        // auto-setter with no SetField, so the notification on the next line is what tells
        // bindings about the change.
        MentionableUsers = new ObservableCollection<VeldalinUser>(users.OrderBy(user => user.Name));
        NotifyPropertyChanged("MentionableUsers");
    }

    /// <summary>Callback after new comment is created.</summary>
    public void OnPostComment(VeldalinComment comment, bool success)
    {
        if (!success) return;
        // Mentions in the body are resolved against the current MentionableUsers collection, not
        // against mention data from the response.
        var mentionedComment = new MentionableComment(comment.Body, MentionableUsers);
        // Builds a temporary feed entry with Id -1 and IsAwaitingLoad set. A later feed item with
        // the same Details.Id replaces it in AddActivity. Because MentionableComment is already
        // set, SetupActivityComment keeps it and only resets Body to its text.
        var newActivityComment = new ActivityComment
        {
            Id = -1, CreatedAt = comment.CreatedAt, Type = "comment",
            Details = new ActivityCommentDetails
            {
                Attachments = new List<ActivityAttachment>(),
                IsOwner = comment.Creator.Id == CurrentUser.Id, Id = comment.Id, Body = mentionedComment.Text,
                MentionableComment = mentionedComment, CreatedAt = comment.CreatedAt,
                UpdatedAt = comment.UpdatedAt,
                Creator = new VeldalinUser { Id = comment.Creator.Id, Name = comment.Creator.Name },
                Viewpoints = new List<BimViewpoint>()
            },
            IsAwaitingLoad = true
        };
        AddActivity(newActivityComment);
    }

    /// <summary>Callback after a comment is deleted.</summary>
    public void OnDeleteComment(long commentId, bool success)
    {
        if (success) RemoveActivityComment(commentId);
    }

    /// <summary>
    /// Only flags are reset here; no collections are cleared. The next calls to the matching
    /// LazyLoad methods request the data again.
    /// </summary>
    public void RefreshCoordinationIssueFilter()
    {
        _loadedAssigneeCompanies = false;
        _loadedAssigneesFilter = false;
        _loadedLocationsFilter = false;
        _loadedSourcesFilter = false;
    }

    public void OnGetFilterAssignees(CoordinationIssueFilterItem[] items, bool success)
    {
        // The items are not stored anywhere. Only a failure changes state, by allowing
        // LazyLoadIssueAssignFilter to request again; the other filter handlers work the same way.
        if (!success) _loadedAssigneesFilter = false;
    }

    public void OnGetFilterLocations(CoordinationIssueFilterItem[] items, bool success)
    {
        if (!success) _loadedLocationsFilter = false;
    }

    public void OnGetFilterSources(CoordinationIssueFilterItem[] items, bool success)
    {
        if (!success) _loadedSourcesFilter = false;
    }
}
