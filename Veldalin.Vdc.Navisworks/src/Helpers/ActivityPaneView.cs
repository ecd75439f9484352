/*
 * Names the four views the activity pane can switch between.
 */
namespace Veldalin.Vdc.Navisworks.Helpers {
    public enum ActivityPaneView {
        ActivityFeed,
        CreateCommentViewpoint,
        EditComment,
        Start
    }
}
