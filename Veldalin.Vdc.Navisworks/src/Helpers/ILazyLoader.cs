using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Navisworks.ViewModelsPublish;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    
    /// <summary>
    /// Any collections that should have lazy loading configured need to implement this interface.
    /// This provides objects that only feed information when needed
    /// </summary>
    public interface ILazyLoader : INotifyPropertyChanged, ISubscriber
    {
        // Actual VeldalinItems
        #region Values from Api Calls
        /// <summary>
        /// Issue Assignees
        /// </summary>
        ObservableCollection<VeldalinUser> Assignees { get; }

        /// <summary>
        /// Issue Assignee Companies
        /// </summary>
        ObservableCollection<VeldalinCompany> AssigneeCompanies { get; }

        /// <summary>
        /// Issue Activities
        /// </summary>
        ObservableCollection<VeldalinActivity> Activities { get; }
        /// <summary>
        /// Text shown with the activity list; it is settable so the owner can rewrite it whenever
        /// the Activities collection changes.
        /// </summary>
        string ActivityCountLabel { get; set; }

        /// <summary>
        /// Current bim file
        /// </summary>
        BimFile BimFile { get; }

        /// <summary>
        /// Bim model locations
        /// </summary>
        ObservableCollection<BimLevel> BimLevels { get; }

        /// <summary>
        /// Bim models
        /// </summary>
        ObservableCollection<BimModel> BimModels { get; }

        /// <summary>
        /// BIM View Folders
        /// </summary>
        ObservableCollection<BimViewFolder> BimViewFolders { get; }

        /// <summary>
        /// Current issue 
        /// </summary>
        CoordinationIssue CurrentIssue { get; set; }

        /// <summary>
        /// Current user
        /// </summary>
        VeldalinUser CurrentUser { get; set; }

        /// <summary>
        /// Drawings that are enabled to be linked selected bim file/project during active polling
        /// </summary>
        ObservableCollection<VeldalinDrawing> DrawingList { get; }

        /// <summary>
        /// Drawing areas that can be consumed by Issues
        /// </summary>
        ObservableCollection<VeldalinDrawingArea> DrawingAreas { get; }

        /// <summary>
        /// Locations that are enabled to be created for Issues during active polling
        /// </summary>
        ObservableCollection<VeldalinLocation> Locations { get; }

        /// <summary>
        /// Users that can be mentioned in a comment
        /// </summary>
        ObservableCollection<VeldalinUser> MentionableUsers { get; }

        /// <summary>
        /// Observation Assignees that are enabled to be created during active polling
        /// </summary>
        ObservableCollection<VeldalinObservationAssignee> ObservationAssignees { get; }

        /// <summary>
        /// Observation Types that are enabled to be created for Observations during active polling
        /// </summary>
        ObservableCollection<VeldalinObservationType> ObservationTypes { get; }

        /// <summary>
        /// Active rfi managers
        /// </summary>
        ObservableCollection<VeldalinRfiUser> RfiManagers { get; }

        /// <summary>
        /// RFIs
        /// </summary>
        ObservableCollection<VeldalinRfi> Rfis { get; }

        /// <summary>
        /// Trades that can be linked to an Issue
        /// </summary>
        ObservableCollection<VeldalinTrade> Trades { get; }
        #endregion

        // Bool Properties
        #region States
        /// <summary>
        /// Indicates whether the current opened NW file is associated with a bim model in veldalin
        /// </summary>
        bool BimFileNotAssociatedToProject { get; }
        /// <summary>
        /// Each Loading flag is true while its matching LazyLoad request is in flight, so the view
        /// can show a busy state instead of an empty list.
        /// </summary>
        bool LoadingAssignees { get; }
        bool LoadingAssigneeCompanies { get; }
        bool LoadingBimLevels { get; }
        bool LoadingBimModels { get; }
        bool LoadingBimViewFolders { get; }
        /// <summary>
        /// Unlike the other loading flags this one has a setter, so a caller can reset it directly,
        /// for example when a drawing request is abandoned.
        /// </summary>
        bool LoadingDrawings { get; set; }
        bool LoadingDrawingAreas { get; }
        bool LoadingLocations { get; }
        bool LoadingMentionableUsers { get; }
        bool LoadingObservationAssignees { get; }
        bool LoadingObservationTypes { get; }
        bool LoadingRfiManagers { get; }
        bool LoadingRfis { get; }
        bool LoadingTrades { get; }
        #endregion

        // Clears
        #region Clears
        void ClearActivities();
        /// <summary>
        /// The Clear methods empty a cached collection so that the next LazyLoad call fetches it
        /// again rather than reusing stale data from another file or project.
        /// </summary>
        void ClearBimLevels();
        void ClearBimModels();
        void ClearBimViewFolders();
        void ClearLocations();
        #endregion

        // Setup messages that call API
        #region Api Calls
        void FileNameChanged();
        /// <summary>
        /// Each LazyLoad method only sends a request; the data arrives later through the matching
        /// On callback, which also clears the Loading flag.
        /// </summary>
        void LazyLoadAssigneeCompanies();
        void LazyLoadAssignees();
        void LazyLoadBimLevels();
        void LazyLoadBimModels();
        void LazyLoadBimViewFolders();
        void LazyLoadDrawingAreas();
        void LazyLoadDrawings();
        /// <summary>
        /// The three filter loaders feed the coordination issue filter; their results arrive
        /// through the IOnGetFilter interfaces, not through this interface.
        /// </summary>
        void LazyLoadIssueAssignFilter();
        void LazyLoadIssueLocationFilter();
        void LazyLoadIssueSourceFilter();
        void LazyLoadLocations();
        void LazyLoadMentionableUsers();
        void LazyLoadObservationAssignees();
        void LazyLoadObservationTypes();
        void LazyLoadRfiManagers();
        void LazyLoadRfis();
        void LazyLoadTrades();
        #endregion

        #region Messenger.Default.Protocol.SendMessage
        /// <summary>
        /// Receives the result of deleting a bim level
        /// </summary>
        /// <param name="levelId">id of the selected location</param>
        /// <param name="success">Whether the call was successful</param>
        void OnDeleteBimLevel(long levelId, bool success);

        /// <summary>
        /// Receive AssigneeCompany list from API call made by GetVeldalinIssueAssigneeCompaniesService
        /// </summary>
        /// <param name="assigneeCompanies">List of assignee companies</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetAssigneeCompanies(VeldalinCompany[] assigneeCompanies, bool success);

        /// <summary>
        /// Receive Assignees list from API call made by GetVeldalinIssueAssigneesService
        /// </summary>
        /// <param name="assignees">List of Assigned Veldalin user</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetAssignees(VeldalinUser[] assignees, bool success);

        /// <summary>
        /// Receive bim locations from API call made by GetVeldalinIssueBimLocationsService
        /// </summary>
        /// <param name="bimLevels">List of Bim Levels</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetBimLevels(BimLevel[] bimLevels, bool success);

        /// <summary>
        /// Receive bim Models from API call made by GetBimFileBimModelsService
        /// </summary>
        /// <param name="bimModels">List of Bim Models</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetBimModels(BimModel[] bimModels, bool success);

        /// <summary>
        /// Receive bim view folders from API call made by GetVeldalinIssueBimViewFoldersService
        /// </summary>
        /// <param name="bimViewFolders">List of Bim View Folders</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetBimViewFolders(BimViewFolder[] bimViewFolders, bool success);

        /// <summary>
        /// Receive Drawings from API call made by GetVeldalinIssueDrawingsService
        /// </summary>
        /// <param name="drawings">List of Drawings</param>
        /// <param name="success">Whether the call was successful</param>
        /// <param name="areaEnable">Whether the DrawingArea Setting is enabled</param>
        void OnGetDrawings(VeldalinDrawing[] drawings, bool success, bool areaEnable);

        /// <summary>
        /// Receive Drawing Areas from API call made by GetVeldalinIssueDrawingAreasService
        /// </summary>
        /// <param name="areas">List of Drawing Areas</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetDrawingAreas(VeldalinDrawingArea[] areas, bool success);

        /// <param name="activities">List of activities</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetIssueFeed(VeldalinActivity[] activities, bool success);

        /// <summary>
        /// Receive Locations from API call made by GetVeldalinIssueLocationsService
        /// </summary>
        /// <param name="locations">List of locations</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetLocations(VeldalinLocation[] locations, bool success);

        /// <summary>
        /// Receive users that can be mentioned in a comment
        /// </summary>
        /// <param name="users">List of users</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetMentionableUsers(VeldalinUser[] users, bool success);

        /// <summary>
        /// Receive ObservationAssignees from API call
        /// </summary>
        /// <param name="assignees">List of Observation Assignees</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetObservationAssignees(List<VeldalinObservationAssignee> assignees, bool success);

        /// <summary>
        /// Receive ObservationTypes from API call
        /// </summary>
        /// <param name="types">List of Observation Types</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetObservationTypes(List<VeldalinObservationType> types, bool success);

        /// <param name="comment">The comment</param>
        /// <param name="success">Whether the call was successful</param>
        void OnPatchComment(VeldalinComment comment, bool success);

        /// <summary>
        /// Receive RFI Managers from API call made by GetVeldalinRfiManagersService
        /// </summary>
        /// <param name="users">List of RFI managers</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetRfiManagers(VeldalinRfiUser[] users, bool success);

        /// <summary>
        /// Receives RFIs from API call made by GetVeldalinRfisService
        /// </summary>
        /// <param name="rfis">List of RFIs</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetRfis(VeldalinRfi[] rfis, bool success);

        /// <summary>
        /// Received all trades with applicable fields from the API call made by GetVeldalinTradeService
        /// </summary>
        /// <param name="trades">List of trades</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetTrades(VeldalinTrade[] trades, bool success);

        /// <summary>
        /// Handles getting the user currently liked to the token
        /// </summary>
        /// <param name="user">The user</param>
        /// <param name="success">Whether the call was successful</param>
        void OnGetUser(VeldalinUser user, bool success);
        #endregion

        /// <summary>
        /// Sending this will update all CoordinationIssueFilterItems if they are available
        /// </summary>
        void RefreshCoordinationIssueFilter();

        /// <summary>
        /// Removes an activity by its id
        /// </summary>
        /// <param name="activityId">Activity id</param>
        void RemoveActivity(long activityId);
    }
}
