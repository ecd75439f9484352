/*
 * Models a comment as an ordered list of plain-text and mention parts plus the ids of mentioned
 * users. Parts come from the params constructor, from parsing HTML whose spans carry a numeric
 * data-user_id, or from copying another comment. ConvertToCommentBody turns the parts back into
 * API markup and rebuilds MentionIds; Text joins their display text.
 */
using System.Collections.Generic;
using HtmlAgilityPack;
using System.Linq;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities
{
    using System;

    #region presentationLogic
    /// <summary>
    /// Class to represent what a comment would look like in a text box with rich text.
    /// </summary>
    public class MentionableComment
    {
        /// <summary>
        /// Mentions go through _AddMentionPart so their ids land in MentionIds; other parts are
        /// appended unchanged, in the given order.
        /// </summary>
        public MentionableComment(params ICommentPart[] commentParts)
        {
            foreach (ICommentPart commentPart in commentParts)
            {
                Mention castedMention = commentPart as Mention;
                if (castedMention != null)
                    this._AddMentionPart(castedMention);
                else
                {
                    FullCommentPartList.Add(commentPart);
                }
            }
        }

        public MentionableComment(string htmlBodyToParse, IReadOnlyCollection<VeldalinUser> users)
        {
	        // With null HTML both lists stay empty.
	        if (htmlBodyToParse == null) { return; }
	        
			// HTML parse and generate object representation of comment / mentions
			var inDoc = new HtmlDocument();
            inDoc.LoadHtml(htmlBodyToParse);
            var inNodes = inDoc.DocumentNode.Descendants();
            // Descendants lists nodes in document order, so a mention span comes just before its
            // own text node; this holds the span's text so that node is not added again as plain
            // text.
            string needToBeSkipped = string.Empty;

            foreach (var node in inNodes)
            {
                if(node.Name.Equals("span", StringComparison.InvariantCultureIgnoreCase) && node.Attributes.Contains("data-user_id"))
                {
                    // A span whose data-user_id is not a valid Int64 is ignored, so its text stays
                    // as plain text.
                    if(Int64.TryParse(node.Attributes["data-user_id"].Value, out long id))
                    {
                        needToBeSkipped = node.InnerText;
                        // Decodes entities and drops one leading "@", e.g. "@dev&amp;ops" becomes
                        // "dev&ops"; used only when no supplied user matches the id.
                        var cleanName = HtmlEntity.DeEntitize(needToBeSkipped);
                        if (cleanName.StartsWith("@"))
                        {
                            cleanName = cleanName.Substring(1);
                        }

                        // Get or create user for mention
                        var user = users?.FirstOrDefault(u => u.Id == id) 
	                        ?? new VeldalinUser()
	                        {
		                        Id = id,
		                        Name = cleanName,
	                        };

						// Add mention
                        Mention newMention = new Mention(user);
                        _AddMentionPart(newMention);
                    }
                }
                else if(node.Name.Equals("#text", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Case-insensitive; the marker is cleared after any text node, so only the
                    // first text node after a mention can be skipped.
                    if (!node.InnerText.Equals(needToBeSkipped, StringComparison.InvariantCultureIgnoreCase))
                    {
                        FullCommentPartList.Add(new CommentText(node.InnerText));
                    }
                    needToBeSkipped = string.Empty;
                } 
            }
        }

        // Explicit copy constructor that doesn't share references
        public MentionableComment(MentionableComment original)
        {
            this.FullCommentPartList = new List<ICommentPart>();
            this.MentionIds = new List<long>(original.MentionIds);
            foreach (ICommentPart commentPart in original.FullCommentPartList)
            {
                // The new Mention wraps the same VeldalinUser instance; parts that are neither
                // Mention nor CommentText are dropped.
                Mention castedMention = commentPart as Mention;
                if (castedMention != null)
                    this.FullCommentPartList.Add(new Mention(castedMention.User));
                else
                {
                    CommentText castedCommentText = commentPart as CommentText;
                    if (castedCommentText != null)
                        this.FullCommentPartList.Add(new CommentText(castedCommentText.Text));
                }
            }
        }

        public IList<ICommentPart> FullCommentPartList = new List<ICommentPart>();
        /// <summary>
        /// Ids in insertion order, duplicates kept; direct edits to FullCommentPartList leave it
        /// stale until ConvertToCommentBody rebuilds it.
        /// </summary>
        public List<long> MentionIds = new List<long>();

        public string ConvertToCommentBody() 
        {
            List<string> fullTextList = new List<string>();
            // Rebuilt from the parts on every call, as a side effect.
            this.MentionIds.Clear();
            foreach (ICommentPart commentPart in this.FullCommentPartList)
            {
                Mention castedMention = commentPart as Mention;
                if (castedMention != null)
                {
                    this.MentionIds.Add(castedMention.User.Id);
                    fullTextList.Add(castedMention.ConvertToAPIRequestFormat());
                }
                else
                {
                    CommentText castedCommentText = commentPart as CommentText;
                    if (castedCommentText != null)
                        fullTextList.Add(castedCommentText.Text);
                }

            }

            // E.g. parts "Hi " and a mention of user 7 named bo give "Hi <span class='mention'
            // data-user_id='7'>@bo</span>".
            return String.Join(string.Empty, fullTextList);
        }

        public string Text => this._GetText();

        #region privates
        private string _GetText()
        {
            string fullText = string.Empty;
            foreach (ICommentPart commentPart in this.FullCommentPartList)
                fullText += commentPart.Text;

            return fullText;
        }

        /// <summary>
        /// Keeps FullCommentPartList and MentionIds in step for each mention.
        /// </summary>
        private void _AddMentionPart(Mention mention)
        {
            this.FullCommentPartList.Add(mention);
            this.MentionIds.Add(mention.User.Id);
        }
        #endregion privates
    }
    #endregion presentationLogic
}
