namespace Veldalin.Vdc.Utilities
{
    /// <summary>
    /// One part of a comment body: plain text or a mention.
    /// </summary>
    public interface ICommentPart
    {
        string Text { get; }
    }
}
