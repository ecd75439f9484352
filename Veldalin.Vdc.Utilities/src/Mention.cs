namespace Veldalin.Vdc.Utilities
{
    using Veldalin.Vdc.Utilities.VeldalinApiObjects;

    /// <summary>
    /// Concrete class to store mention objects in the list and convert to API requests
    /// </summary>
    public class Mention : ICommentPart
    {
        public Mention(VeldalinUser user)
        {
            this.User = user;
            // Text is fixed when the object is built. Later changes to User.Name do not change it.
            this.Text = this._SetText(user);
        }

        public string Text { get; private set; }

        public VeldalinUser User { get; private set; }

        #region Public methods

        public string ConvertToAPIRequestFormat()
        {
            // Text is HTML-encoded before it is put into the markup; Id is put in as it is.
            return string.Format("<span class='mention' data-user_id='{0}'>{1}</span>", this.User?.Id, System.Net.WebUtility.HtmlEncode(this.Text));
        }

        #endregion Public methods

        #region Privates

        public string _SetText(VeldalinUser user)
        {
            // Throws if user is null.
            return "@" + user.Name;
        }

        #endregion Privates
    }
}
