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
            // Text and Id are put into the markup unescaped, so a name with quotes or markup
            // characters goes through as it is.
            return string.Format("<span class='mention' data-user_id='{0}'>{1}</span>", this.User?.Id, this.Text);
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
