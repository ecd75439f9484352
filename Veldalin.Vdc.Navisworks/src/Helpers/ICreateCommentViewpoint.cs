/*
 * Subscriber contract that receives a comment's body text plus its mentionable form to create a
 * comment viewpoint.
 */
using Veldalin.Vdc.Navisworks.Models;
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface ICreateCommentViewpoint : ISubscriber {
        void CreateCommentViewpoint(string commentBody, MentionableComment mentionableComment);
    }
}
