/*
 * Central store of compile-time and static values shared by the plugin. It holds plugin and ribbon
 * identifiers, size and snapshot limits, the internal length unit and URL-scheme matchers. Nested
 * groups hold the string codes for activities, event resources, statuses, issue types, priorities
 * and item kinds. Nothing here changes after start-up; only the regexes and the date pattern are
 * computed at run time, once, when the class is first used.
 */
using System.Text.RegularExpressions;
using System.Threading;
using Autodesk.Navisworks.Api;

namespace Veldalin.Vdc.Navisworks.Helpers
{
  public static class Constants
  {
    public const string DeveloperId = "PRCR";

    /// <summary>
    /// Constant interpolation is resolved at compile time, so this is exactly the prefix text, a
    /// dot and DeveloperId. Changing DeveloperId changes this identifier and the next one, but not
    /// VeldalinEventWatcher, which has no suffix.
    /// </summary>
    public const string VeldalinPluginRibbonId = $"Veldalin.Vdc.Navisworks.PluginRibbon.{DeveloperId}";
    public const string BimPluginEventsWatcherPlugin = $"Veldalin.Plugins.Navisworks.VeldalinEventWatcher.{DeveloperId}";
    public const string VeldalinEventWatcher = "Veldalin.Vdc.Navisworks.EventWatcher";

    public const int MaxViewpoints = 200;
    public const int OneKb = 1024;
    /// <summary>
    /// Equals OneKb * OneKb, that is 1024 × 1024.
    /// </summary>
    public const int OneMb = 1048576;

    public const int SnapshotHeight = 600;
    public const int SnapshotWidth = 1092;
    /// <summary>
    /// Feet is also the fallback unit in UnitConverter.UnitFromAbbreviation and
    /// UnitConverter.UnitAbbreviation.
    /// </summary>
    public const Units InternalUnit = Units.Feet;
    public const string CreationSource = "navisworks";

    /// <summary>
    /// Accepts an optional leading minus, any digits, at most one dot and more digits, such as
    /// "-12.5", "3" or ".75". Every part is optional, so partial text such as "-" or an empty input
    /// also matches; a caller that needs a number still has to parse it.
    /// </summary>
    public static readonly Regex elevationValidator = new Regex(@"^\-?\d*\.?\d*$");
    /// <summary>
    /// Read once, from the UI culture of whichever thread first initializes the class; later
    /// culture changes on any thread do not update it.
    /// </summary>
    public static readonly string DateFormat = Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern;

    /// <summary>
    /// These patterns have no anchors, so a match succeeds when the scheme text appears anywhere in
    /// the input, not only at its start.
    /// </summary>
    public static readonly Regex Bim360Regex = new Regex("bim360://");
    public static readonly Regex NwAccRegex = new Regex("nwacc://");
    public static readonly Regex XyleneRegex = new Regex("veldalin://");
    public static readonly double FloatComparisonTolerance = 2.2250738585072014e-308;

    public static class ActivityTypes
    {
      public const string Comment = "comment";
      public const string Assignment = "assignment";
    }

    public static class EventResources
    {
      private const string Create = "create";
      private const string Delete = "delete";
      private const string Update = "update";
      private const string BimFileExtraction = "bim-file-extraction";
      private const string BimModel = "bim-model";
      private const string CoordinationIssueActivity = "coordination-issue-activity";
      private const string CoordinationIssue = "coordination-issue";

      /// <summary>
      /// Each code has the form resource:action:v1.0; for example, BimModelCreate is
      /// "bim-model:create:v1.0". The private pieces above exist only to build these codes.
      /// </summary>
      public const string BimFileExtractionCreate = BimFileExtraction + ":" + Create + ":v1.0";
      public const string BimFileExtractionDelete = BimFileExtraction + ":" + Delete + ":v1.0";
      public const string BimFileExtractionUpdate = BimFileExtraction + ":" + Update + ":v1.0";
      public const string BimModelCreate = BimModel + ":" + Create + ":v1.0";
      public const string BimModelDelete = BimModel + ":" + Delete + ":v1.0";
      public const string BimModelUpdate = BimModel + ":" + Update + ":v1.0";
      public const string CoordinationIssueActivityCreate = CoordinationIssueActivity + ":" + Create + ":v1.0";
      public const string CoordinationIssueActivityDelete = CoordinationIssueActivity + ":" + Delete + ":v1.0";
      public const string CoordinationIssueActivityUpdate = CoordinationIssueActivity + ":" + Update + ":v1.0";
      public const string CoordinationIssueCreate = CoordinationIssue + ":" + Create + ":v1.0";
      public const string CoordinationIssueDelete = CoordinationIssue + ":" + Delete + ":v1.0";
      public const string CoordinationIssueUpdate = CoordinationIssue + ":" + Update + ":v1.0";
    }

    public static class ExtractionStatus
    {
      public const string Error = "error";
      public const string InProgress = "in_progress";
      public const string Pending = "pending";
      public const string Ready = "ready";
    }

    public static class Icons
    {
      public const string Success = "Success";
      public const string Error = "Error";
      public const string Info = "Info";
    }

    public static class InternalStatus
    {
      public const string IssuedForCoordination = "issued_for_coordination";
      public const string IssuedForConstruction = "issued_for_construction";
      public const string AsBuilt = "as_built";
    }

    public static class IssueTypes
    {
      public const string BuildingCode = "building_code";
      public const string Clash = "clash";
      public const string ClientFeedback = "client_feedback";
      public const string Constructability = "constructability";
      public const string Coordination = "coordination";
      public const string DesignReview = "design_review";
      public const string ExistingCondition = "existing_condition";
      public const string Other = "other";
      public const string RequirementChange = "requirement_change";
    }

    public static class Priorities
    {
      public const string Low = "low";
      public const string Medium = "medium";
      public const string High = "high";
      public const string Critical = "critical";
    }

    public static class VeldalinItemTypes
    {
      public const string Comment = "Comment";
      public const string BimModelRevision = "BimModelRevision";
      public const string CoordinationIssue = "CoordinationIssue";
    }

    public static class PublishStatus
    {
      public const string Unpublished = "unpublished";
    }

    public static class StartViewImages
    {
      public const string NoIssues = "NoIssues";
      public const string ModelsTool = "ModelsTool";
      public const string CITool = "CIsTool";
    }

    public static class Status
    {
      public const string Blocked = "blocked";
      public const string Closed = "closed";
      public const string Open = "open";
      public const string ReadyForReview = "ready_for_review";
      public const string Unblocked = "unblocked";
      public const string MovedToObservation = "moved_to_observation";
    }

    public static class SupportUrls
    {
      public const string SectionBoxGuide
        = "https://support.veldalin.com/products/online/user-guide/project-level/models/tutorials/add-a-section-box-to-a-model";
    }
  }
}
