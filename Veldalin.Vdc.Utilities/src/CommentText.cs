/*
 * Plain text segment of a comment, holding its text unchanged.
 */
namespace Veldalin.Vdc.Utilities
{
    public class CommentText: ICommentPart
    {
        public CommentText(string text)
        {
            this.Text = text;
        }

        public string Text { get; set; }
    }
}
