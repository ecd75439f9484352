namespace Veldalin.Vdc.Navisworks.Helpers
{
    /**
     * Used to tell the issue pane window which state to be in
     */
    public enum PluginView
    {
        /// <summary>
        /// The states the issue pane can take; Start is the initial state before any list or detail
        /// is shown.
        /// </summary>
        Create,
        CreateCommentViewpoint,
        Details,
        EditComment,
        Filters,
        Import,
        List,
        Observation,
        Reassign,
        Rfi,
        RfiAddDrawing,
        RfiLink,
        Start
    }
}
