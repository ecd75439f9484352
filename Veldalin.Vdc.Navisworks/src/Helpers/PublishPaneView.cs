namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// Views the publish (Models) pane can show.
    /// </summary>
    public enum PublishPaneView
    {
        AddSheet,
        AddViewpoint,
        CalibrateSheet,
        Models,
        Publish,
        PublishConfirm,
        PublishProcess,
        PublishVersionOrEdit,
        Start,
        UploadFile
    }
}
