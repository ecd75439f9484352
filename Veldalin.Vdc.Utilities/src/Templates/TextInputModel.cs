/*
 * Implements a text box that keeps a second model of its text as an ordered list of comment parts,
 * plain CommentText runs and Mention objects whose texts together spell Text, so users can be '@'
 * mentioned from a filtered list. Every change to Text passes through the OnPropertyChanged
 * override, which enforces MaxLength and, when mentions are enabled, compares the new text with
 * _oldText through DiffText and edits the part list in CheckForAtMention. Typing an '@' that does
 * not directly follow other text opens the picker (ShowMentions), later keystrokes narrow
 * FilteredItems, and the SelectMentionableUser command replaces that '@' part with a Mention. Once
 * loaded, the control locates a display ScrollViewer and an inner input TextBox in its template
 * and keeps their vertical offsets in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.Templates
{
    /// <summary>
    /// The two comment-body parts are searched for inside the PART_ContentHost ScrollViewer's own
    /// template, not in this control's template.
    /// </summary>
    [TemplatePart(Name = "PART_ContentHost", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_CommentBodyDisplay", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_CommentBodyInput", Type = typeof(TextBox))]
    public class TextInputModel : TextBox, INotifyPropertyChanged
    {
        /// <summary>
        /// Text as it stood after the last handled change; DiffText compares it with the new Text
        /// to find what was added or removed. It is refreshed at the end of the OnPropertyChanged
        /// override, and only when mentions are enabled.
        /// </summary>
        private string _oldText = string.Empty;
        /// <summary>
        /// Last nonzero vertical offset seen on either scroll viewer; it is restored after input
        /// edits and when the picker opens, so both views stay where the user had them.
        /// </summary>
        private double _scrollPosition;

        public ScrollViewer CommentBodyDisplay;                // Scroll Viewer for the '@' tagging portion of the comment
        public TextBox CommentBodyInputTextBox;                // Input text box element for the comment
        public ScrollViewer CommentBodyInputScrollViewer;      // Scroll Viewer for the comment input element

        /// <summary>
        /// Kind of edit that DiffText reports; DiffText itself returns only Addition or Deletion.
        /// </summary>
        internal enum TextChangeAction
        {
            None,
            Addition,
            Deletion
        }

        /// <summary>
        /// Takes the chosen VeldalinUser as its parameter and places it at the pending '@'; a null
        /// parameter does nothing.
        /// </summary>
        public RelayCommand SelectMentionableUser { get; }
        /// <summary>
        /// Closes the picker, which also zeroes the multi-word space count through the ShowMentions
        /// setter.
        /// </summary>
        public RelayCommand EscapePress { get; }

        /// <summary>
        /// Focus events are forwarded to the commands held in OnGotFocusProperty and
        /// OnLostFocusProperty. MentionableComment starts as an empty part list, and assigning it
        /// already sets Text through its setter; the template parts can only be found after Loaded.
        /// </summary>
        public TextInputModel()
        {
            GotFocus += OnFocus;
            LostFocus += OnLostFocus;

            SelectMentionableUser = new RelayCommand(param => OnSelectMentionableUser((VeldalinUser)param));
            EscapePress = new RelayCommand(OnEscapePress);

            MentionableComment = new MentionableComment(Array.Empty<ICommentPart>());
            Loaded += TextInputModel_Loaded;
        }

        /// <summary>
        /// Finds the nested parts in order: PART_ContentHost in this control's template, then the
        /// display ScrollViewer and input TextBox inside that ScrollViewer's template, then the
        /// input box's own PART_ContentHost. ApplyTemplate is called at each level so the named
        /// template elements exist before FindName looks for them. If the host, the input box or
        /// its scroll viewer is missing, the method stops and no scroll or text handlers are
        /// attached.
        /// </summary>
        private void TextInputModel_Loaded(object sender, RoutedEventArgs e)
        {
            ApplyTemplate();
            if (!(Template?.FindName("PART_ContentHost", this) is ScrollViewer textInputModel)) 
                return;

            textInputModel.ApplyTemplate();
            CommentBodyDisplay = (ScrollViewer)textInputModel.Template?.FindName("PART_CommentBodyDisplay", textInputModel);
            CommentBodyInputTextBox = (TextBox)textInputModel.Template?.FindName("PART_CommentBodyInput", textInputModel);

            if (CommentBodyInputTextBox == null)
                return;

            CommentBodyInputTextBox.ApplyTemplate();
            CommentBodyInputScrollViewer = (ScrollViewer)CommentBodyInputTextBox.Template.FindName("PART_ContentHost", CommentBodyInputTextBox);
            if (CommentBodyInputScrollViewer == null) 
                return;

            CommentBodyInputScrollViewer.ScrollChanged += CommentBodyInput_ScrollChanged;
            CommentBodyDisplay.ScrollChanged += CommentBodyDisplay_ScrollChanged;

            // Edits in the inner box restore the remembered offset; see Input_TextChanged.
            CommentBodyInputTextBox.TextChanged += Input_TextChanged;
        }

        /// <summary>
        /// Mirrors the input's vertical offset onto the display so the two overlapping views stay
        /// aligned. An offset of zero is not stored, so a jump back to the top leaves the last
        /// nonzero position to be restored.
        /// </summary>
        private void CommentBodyInput_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CommentBodyDisplay.ScrollToVerticalOffset(e.VerticalOffset);

            if (e.VerticalOffset != 0)
                _scrollPosition = e.VerticalOffset;
        }

        /// <summary>
        /// Same mirroring in the opposite direction, so scrolling either view moves both.
        /// </summary>
        private void CommentBodyDisplay_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CommentBodyInputScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);

            if (e.VerticalOffset != 0)
                _scrollPosition = e.VerticalOffset;
        }

        /// <summary>
        /// While the picker is shown the offsets are left alone; otherwise both views go back to
        /// _scrollPosition after each change in the inner text box.
        /// </summary>
        private void Input_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ShowMentions) 
                return;
            
            // The Display control should remain scrolled in the same position even when the input textbox is scrolled
            CommentBodyDisplay.ScrollToVerticalOffset(_scrollPosition);
            CommentBodyInputScrollViewer.ScrollToVerticalOffset(_scrollPosition);
        }

        #region properties & initialization

        /// <summary>
        /// Acts only on changes of Text. Order matters: MaxLength is enforced first, so a rejected
        /// value is reverted before any mention handling. The mention work is wrapped in a catch
        /// that logs and falls back to a single plain CommentText holding the whole text, which
        /// drops any Mention parts. _oldText is set last, after CheckForAtMention has used the
        /// previous value. Assigning Text anywhere on this path re-enters this override, so nested
        /// calls can update _oldText before the outer call finishes.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property != TextProperty)
                return;

            // Check if the text was 'maxLength' restricted. If not then return to normal functionality, otherwise ignore.
            ValidateMaxLength(e);
            // Check if the text box is mentions enabled. If not then return to normal functionality, otherwise ignore.

            if (!IsMentionsEnabled)
                return;

            // Check for '@' and create/update mention and display
            try
            {
                // Without a user list the part list is not touched, but _oldText below is still
                // updated.
                if (MentionableUsers != null)
                {
                    CheckForAtMention(Text);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log.Error("Error while checking for @ mentions. Comment Text: " + Text, ex);

                // Fallback to normal text box behavior
                MentionableComment.FullCommentPartList.Clear();
                MentionableComment.FullCommentPartList.Add(new CommentText(Text));
            }

            _oldText = Text;
        }

        /// <summary>
        /// Rejects a Text value longer than MaxLength by restoring the previous value; a MaxLength
        /// of 0 or less means no limit. Example: MaxLength 5, old 'abcde', new 'abcdef' puts Text
        /// back to 'abcde', which raises one more Text change that passes this check.
        /// </summary>
        private void ValidateMaxLength(DependencyPropertyChangedEventArgs e)
        {
            if (MaxLength <= 0)
                return;

            var newTextLength = (e.NewValue as string)?.Length;

            if (newTextLength <= MaxLength)
                return;

            Text = e.OldValue as string ?? string.Empty;
        }

        #region Boolean state properties

        // This 3DE control does not use a stretching ScrollViewer. THIS IS A REQUIREMENT OF THIS CONTROL.
        // Users should provide the ScrollViewer themselves within the Container.
        // Standard pattern is:
        // <ScrollViewer Height="600" VerticalScrollBarVisibility="Hidden" Visibility="Visible">
        //      <TextInput ... />
        // </ScrollViewer>
        public bool HasIcon { get => (bool)GetValue(HasIconProperty);
            set => SetValue(HasIconProperty, value);
        }
        public static readonly DependencyProperty HasIconProperty =
            DependencyProperty.RegisterAttached("HasIcon", typeof(bool),
                typeof(TextInputModel));

        public bool CanClear { get => (bool)GetValue(CanClearProperty);
            set => SetValue(CanClearProperty, value);
        }
        public static readonly DependencyProperty CanClearProperty =
            DependencyProperty.RegisterAttached("CanClear", typeof(bool),
                typeof(TextInputModel));

        public bool CanScroll { get => (bool)GetValue(CanScrollProperty);
            set => SetValue(CanScrollProperty, value);
        }
        public static readonly DependencyProperty CanScrollProperty =
            DependencyProperty.RegisterAttached("CanScroll", typeof(bool),
                typeof(TextInputModel));

        public bool CanStretch { get => (bool)GetValue(CanStretchProperty);
            set => SetValue(CanStretchProperty, value);
        }
        public static readonly DependencyProperty CanStretchProperty =
            DependencyProperty.RegisterAttached("CanStretch", typeof(bool),
                typeof(TextInputModel));

        /// <summary>
        /// Gates the mention logic in the OnPropertyChanged override; while false, Text edits
        /// bypass the part list and _oldText is not refreshed, so turning it on later diffs against
        /// whatever _oldText last held.
        /// </summary>
        public bool IsMentionsEnabled { get => (bool)GetValue(IsMentionsEnabledProperty);
            set => SetValue(IsMentionsEnabledProperty, value);
        }
        public static readonly DependencyProperty IsMentionsEnabledProperty =
            DependencyProperty.RegisterAttached("IsMentionsEnabled", typeof(bool),
                typeof(TextInputModel));

        #endregion

        public string Placeholder { get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.RegisterAttached("Placeholder", typeof(string),
                typeof(TextInputModel));

        /// <summary>
        /// Source for the picker: it seeds FilteredItems when an '@' opens the list and is filtered
        /// by name after that.
        /// </summary>
        public ObservableCollection<VeldalinUser> MentionableUsers { // Must be manually instantiated
            get => (ObservableCollection<VeldalinUser>)GetValue(MentionableUsersProperty);
            set => SetValue(MentionableUsersProperty, value);
        }
        public static readonly DependencyProperty MentionableUsersProperty =
            DependencyProperty.RegisterAttached("MentionableUsers",
                typeof(IList<VeldalinUser>),
                typeof(TextInputModel));

        private bool _showMentions;

        /// <summary>
        /// Whether the mention picker is open. Closing it zeroes _mentionSpaceCount so the next
        /// mention starts with a single-word filter; the change is announced through
        /// INotifyPropertyChanged rather than as a dependency property.
        /// </summary>
        public bool ShowMentions
        {
            get => _showMentions;
            set
            {
                _showMentions = value;
                if (!_showMentions)
                    _mentionSpaceCount = 0;

                OnPropertyChanged(nameof(ShowMentions));
            }
        }

        /// <summary>
        /// Lowercased filter last applied to FilteredItems.
        /// </summary>
        private string _filterText;
        /// <summary>
        /// Index in Text of the '@' that started the mention being typed, or null when none is
        /// pending; PlaceTaggedUserInline uses it to find the part to replace.
        /// </summary>
        private int? _changingMentionIndex;
        /// <summary>
        /// Spaces typed since the '@', raised on added spaces and lowered on deleted ones, so
        /// FilterUsersByMentionText keeps that many spaces and multi-word names can match.
        /// </summary>
        private int _mentionSpaceCount;

        /// <summary>
        /// Ordered parts of the comment. The setter rewrites Text from the parts and raises
        /// PropertyChanged; CheckForAtMention reassigns this property after its edits so that the
        /// setter runs.
        /// </summary>
        public MentionableComment MentionableComment
        {
            get => (MentionableComment)GetValue(MentionableCommentProperty);
            set { 
                SetValue(MentionableCommentProperty, value);
                Text = MentionableComment.Text;
                OnPropertyChanged("MentionableComment");
            }
        }
        public static readonly DependencyProperty MentionableCommentProperty =
            DependencyProperty.RegisterAttached("MentionableComment",
                typeof(MentionableComment),
                typeof(TextInputModel));

        /// <summary>
        /// Body built by ConvertToCommentBody, refreshed at the end of CheckForAtMention and after
        /// a user is picked.
        /// </summary>
        public string MentionableCommentBody
        {
            get => (string)GetValue(MentionableCommentBodyProperty);
            set => SetValue(MentionableCommentBodyProperty, value);
        }
        public static readonly DependencyProperty MentionableCommentBodyProperty =
            DependencyProperty.RegisterAttached("MentionableCommentBody",
            typeof(string),
            typeof(TextInputModel));

        public static DependencyProperty OnClearProperty =
            DependencyProperty.RegisterAttached(nameof(OnClear), typeof(ICommand), typeof(TextInputModel));
        public ICommand OnClear
        {
            get => (ICommand)GetValue(OnClearProperty);
            set => SetValue(OnClearProperty, value);
        }

        public static readonly DependencyProperty HoverBordersProperty =
            DependencyProperty.RegisterAttached(nameof(HoverBorders), typeof(bool), typeof(TextInputModel));
        public bool HoverBorders
        {
            get => (bool)GetValue(HoverBordersProperty);
            set => SetValue(HoverBordersProperty, value);
        }

        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(nameof(CommandParameter), typeof(object), typeof(TextInputModel));
        /// <summary>
        /// Passed to the focus commands when they run.
        /// </summary>
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Raises INotifyPropertyChanged for the CLR-backed properties; it overloads the
        /// dependency-property override above and is told apart by its string parameter.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static DependencyProperty OnLostFocusProperty =
            DependencyProperty.RegisterAttached(nameof(OnLostFocus), typeof(ICommand), typeof(TextInputModel));

        /// <summary>
        /// Attached-property setter for XAML; the focus handlers read the command back from the
        /// sender.
        /// </summary>
        public static void SetOnLostFocus(DependencyObject target, ICommand value)
        {
            target.SetValue(OnLostFocusProperty, value);
        }

        public static DependencyProperty OnGotFocusProperty =
            DependencyProperty.RegisterAttached(nameof(OnGotFocus), typeof(ICommand), typeof(TextInputModel));

        public static void SetOnGotFocus(DependencyObject target, ICommand value)
        {
            target.SetValue(OnGotFocusProperty, value);
        }

        /// <summary>
        /// Runs the command stored on the control that lost focus, if there is one, with
        /// CommandParameter.
        /// </summary>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var command = (ICommand)((UIElement)sender).GetValue(OnLostFocusProperty);
            command?.Execute(CommandParameter);
        }

        /// <summary>
        /// Same as OnLostFocus, for the got-focus command.
        /// </summary>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            var command = (ICommand)((UIElement)sender).GetValue(OnGotFocusProperty);
            command?.Execute(CommandParameter);
        }

        private void OnEscapePress(object sender)
        {
            ShowMentions = false;
        }

        /// <summary>
        /// Static handler for a ScrollViewer's PreviewMouseWheel: it marks the wheel event handled
        /// and raises a fresh MouseWheel event on the viewer's logical parent, so the wheel travels
        /// on from there toward an enclosing ScrollViewer instead of scrolling the inner one.
        /// Events already handled and senders that are not ScrollViewers are left alone.
        /// </summary>
        public static void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;

            if (scrollViewer != null && !e.Handled)
            {
                e.Handled = true;
                var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = scrollViewer
                };

                var parentScrollViewer = scrollViewer.Parent as UIElement;
                parentScrollViewer?.RaiseEvent(e2);
            }
        }

        #endregion

        #region For who really wants to know how this *really* works

        #region How Text Gets Interpreted

        /// <summary>
        /// Decides whether a newly typed '@' directly follows non-whitespace text, in which case it
        /// stays plain text and no picker opens. Item3 is the '@' index and Item4 the change index
        /// from DiffText. Example: in 'a@' the character before index 1 is 'a', so true; in 'a @'
        /// it is a space, so false; a lone '@', one at index 0 or a null Item3 also give false.
        /// </summary>
        private bool TextPrecedesAtTag((string, TextChangeAction, int?, int?) changeData, string fullText)
        {
            // The @ is preceded by text only if:
            // 1. The comment is not just a single @
            // 2. The text is inline, not at the start and not after whitespace
            if (fullText == "@" || !(changeData.Item4 != 0 && changeData.Item3 != null && !string.IsNullOrWhiteSpace(fullText[changeData.Item3.Value - 1].ToString())))
                return false;

            return true;
        }

        /// <summary>
        /// Keeps FullCommentPartList in step with a new Text value and drives the picker. For an
        /// addition it updates an open filter, opens the picker on an '@' not preceded by text
        /// while giving that '@' its own part, or inserts the added text into the part it lands in.
        /// For a deletion it removes characters part by part and drops any Mention the deletion
        /// reaches. Afterwards the comment is reassigned so Text, PropertyChanged and
        /// MentionableCommentBody are refreshed, and the caret is moved.
        /// </summary>
        private void CheckForAtMention(string newText)
        {
            if (MentionableComment == null)
                return;

            // Always return to default state when the last comment has been cleared out
            if (newText == "" && string.IsNullOrEmpty(_oldText))
            {
                MentionableComment = new MentionableComment(Array.Empty<ICommentPart>());
                ShowMentions = false;
                return;
            }

            // If our main comment property already has this value, we shouldn't change anything so return.
            if (newText == MentionableComment?.Text)
            {
                return;
            }

            // Example: _oldText 'hi @jo' and newText 'hi @jon' give ('n', Addition, 3, 6): the
            // last '@' seen is at 3 and the new character lands at 6.
            var diff = DiffText(_oldText, newText);

            if (diff.Item2 == TextChangeAction.Addition)
            {
                if (ShowMentions)
                {
                    // An empty addition, which DiffText reports for an equal-length edit, closes
                    // the picker, yet the filter below still runs when an '@' index is known.
                    if (string.IsNullOrEmpty(diff.Item1))
                    {
                        ShowMentions = false;
                    }

                    _changingMentionIndex = diff.Item3;
                    if (_changingMentionIndex == null)
                        return;
                    // This means that they are seeking multi-word mentions
                    if (String.Equals(diff.Item1, " ", StringComparison.OrdinalIgnoreCase))
                        _mentionSpaceCount++;

                    // Continuing the example, the text after index 3 is 'jon', so the list narrows
                    // to names containing 'jon'.
                    FilterUsersByMentionText(newText, _changingMentionIndex.Value, _mentionSpaceCount);
                }

                // Start showing mentions!!!
                if (diff.Item1 == "@" && !ShowMentions && !TextPrecedesAtTag(diff, newText))
                {
                    // The picker starts with every user; FilteredItems has to exist here because
                    // SetFilteredItems clears and refills it in place.
                    FilteredItems = new ObservableCollection<VeldalinUser>(MentionableUsers);
                    _changingMentionIndex = diff.Item3.Value;

                    ShowMentions = true;

                    // Parts are looked up in the list as it was before this edit, so their texts
                    // do not contain the new '@' yet.
                    var indexInformation = FindChangingIndexesForAdditions(diff.Item4.Value);
                    var comment = indexInformation.commentPart;
                    var additionStartingPos = indexInformation.commentPartStartIndex;
                    var commentIndex = indexInformation.commentIndex;

                    if (comment == null)
                    {
                        // This is the first part of the comment
                        MentionableComment.FullCommentPartList.Add(new CommentText(newText));
                    }
                    else if (comment is Mention && (additionStartingPos == 0 || additionStartingPos == comment.Text.Length))
                    {
                        // An @ typed before or right after a mention keeps the mention whole.
                        MentionableComment.FullCommentPartList.Insert(additionStartingPos == 0 ? commentIndex.Value : commentIndex.Value + 1, new CommentText(diff.Item1));
                    }
                    else
                    {
                        // Splits the plain part around the insertion point so the '@' becomes a
                        // part of its own, which PlaceTaggedUserInline later swaps for the
                        // Mention. Example: 'hello world' with '@' at offset 6 becomes 'hello ',
                        // '@', 'world'; an empty tail is not inserted.
                        var textBeforeTag = comment.Text.Substring(0, additionStartingPos.Value);
                        var textAfterTag = comment.Text.Substring(additionStartingPos.Value, comment.Text.Length - additionStartingPos.Value);

                        MentionableComment.FullCommentPartList[commentIndex.Value] = new CommentText(textBeforeTag);
                        MentionableComment.FullCommentPartList.Insert(commentIndex.Value + 1, new CommentText(diff.Item1));

                        if (!string.IsNullOrEmpty(textAfterTag))
                        {
                            MentionableComment.FullCommentPartList.Insert(commentIndex.Value + 2, new CommentText(textAfterTag));
                        }
                    }

                    // Opening the picker restores the remembered offset in both views and gives
                    // focus back to the control.
                    CommentBodyDisplay.ScrollToVerticalOffset(_scrollPosition);
                    CommentBodyInputScrollViewer.ScrollToVerticalOffset(_scrollPosition);
                    Focus();
                }
                else
                {
                    // Ordinary addition: the first text becomes a single part; otherwise the added
                    // text goes into the part at the change index.
                    if (MentionableComment.FullCommentPartList.Count == 0)
                    {
                        MentionableComment.FullCommentPartList.Add(new CommentText(newText));
                    }
                    else
                    {
                        var indexInformation = FindChangingIndexesForAdditions(diff.Item4.Value);
                        var comment = indexInformation.commentPart;
                        var additionStartingPos = indexInformation.commentPartStartIndex;
                        var commentIndex = indexInformation.commentIndex;

                        // No part reaches the index, so the text is appended as a new part.
                        if (comment == null || commentIndex == null)
                        {
                            MentionableComment.FullCommentPartList.Add(new CommentText(diff.Item1));
                        }
                        else if (comment is Mention)
                        {
                            // Text typed next to a Mention becomes its own part before or after
                            // it, so a mention's text is never edited.
                            MentionableComment.FullCommentPartList.Insert(additionStartingPos == 0 ? (int)commentIndex : (int)commentIndex + 1, new CommentText(diff.Item1));
                        }
                        else if (comment is CommentText commentText)
                        {
                            // An '@' that did not open the picker is stored as a separate part
                            // after the current one; other text is spliced into the part at its
                            // offset.
                            if (diff.Item1 == "@" )
                            {
                                MentionableComment.FullCommentPartList.Insert((int)commentIndex + 1, new CommentText(diff.Item1));
                            }
                            else
                            {
                                commentText.Text = commentText.Text.Insert((int)additionStartingPos, diff.Item1);
                            }
                        }
                    }
                }
            }
            else if (diff.Item2 == TextChangeAction.Deletion)
            {
                // While the picker is open, deleting the '@' or all text closes it; deleting
                // anything else re-filters, and deleting a space lowers the multi-word count.
                if (ShowMentions)
                {
                    // The @ or all of the text removed
                    if (diff.Item1 == "@" || newText == string.Empty)
                    {
                        ShowMentions = false;
                        _changingMentionIndex = null;
                        _mentionSpaceCount = 0;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(diff.Item1))
                        {
                            ShowMentions = false;
                        }

                        _changingMentionIndex = diff.Item3;
                        if (_changingMentionIndex == null)
                            return;
                        if (String.Equals(diff.Item1, " ", StringComparison.OrdinalIgnoreCase))
                            _mentionSpaceCount--;

                        FilterUsersByMentionText(newText, _changingMentionIndex.Value, _mentionSpaceCount);
                    }

                }

                // If any Mentions are in the comment they are automatically removed as this algorithm stands.
                // If the comment has length of one then the remaining character must be plain text 
                if (newText.Length == 1)
                {
                    // In the instance that a mention is first followed by a plain text, we need to recreate the comment object
                    MentionableComment = new MentionableComment(Array.Empty<ICommentPart>());
                    MentionableComment.FullCommentPartList.Add(new CommentText(newText));
                    Text = MentionableComment.Text;
                }

                // DiffText reports only one deleted character, so the count to remove comes from
                // the length difference. Each pass finds the part holding startingChangingIndex,
                // where a boundary belongs to the later part, trims it, then reloads newText from
                // the parts.
                var startingChangingIndex = diff.Item4.Value;
                // _oldText here can already reflect the nested Text assignments made just above.
                var charsToRemove = _oldText.Length - Text.Length;
                while (charsToRemove > 0)
                {
                    var indexInformation = FindChangingIndexesForDeletion(startingChangingIndex);
                    var comment = indexInformation.commentPart;
                    var dropCharStart = indexInformation.commentPartStartIndex;

                    switch (comment)
                    {
                        // A deletion reaching into a Mention removes the whole mention; the
                        // characters from the deletion point to the mention's end count against
                        // charsToRemove, and the index moves back to where the mention began.
                        // Example: removing 1 character at offset 3 of a 6-character mention drops
                        // all 6, leaves charsToRemove at 1 - 3 = -2 and ends the loop.
                        case Mention mention:
                            {
                                var charsLeft = mention.Text.Length - dropCharStart.Value;
                                var newCharsToRemove = charsToRemove - charsLeft;
                                MentionableComment.FullCommentPartList.Remove(mention);
                                charsToRemove = newCharsToRemove;
                                startingChangingIndex -= dropCharStart.Value;

                                break;
                            }
                        // Three cases for plain text: the deletion starts at the part's beginning
                        // and covers all of it, so the part goes; it fits inside the part, so only
                        // those characters go; or it starts mid-part and runs past the end, so the
                        // tail goes and the next pass continues with the following part, which now
                        // starts at the same index.
                        case CommentText commentText:
                            var charsRight = commentText.Text.Substring(dropCharStart.Value).Length;
                            if (dropCharStart == 0 && charsToRemove >= charsRight)
                            {
                                // Remove the whole text
                                MentionableComment.FullCommentPartList.Remove(commentText);
                                charsToRemove -= charsRight;
                            }
                            else if (charsToRemove < charsRight)
                            {
                                // Drop the removed chars, but preserve the object
                                var text = newText.Length == 1 ? newText : DropCharsBetweenIndexes(dropCharStart.Value, dropCharStart.Value + charsToRemove, commentText.Text);
                                commentText.Text = text;
                                charsToRemove -= charsToRemove;
                            }
                            else if (dropCharStart != 0 && charsToRemove >= charsRight)
                            {
                                var text = DropCharsBetweenIndexes(dropCharStart.Value, dropCharStart.Value + charsRight, commentText.Text);
                                commentText.Text = text;
                                charsToRemove -= charsRight;
                            }
                            break;
                    }

                    newText = MentionableComment.Text;
                }

                // Moves the caret by the index where the deletion started.
                PositionAndShowCaret(startingChangingIndex);
            }

            // Force refresh for complex edits
            if (newText != MentionableComment.Text)
            {
                // If the parts no longer spell newText, they are replaced by one plain part
                // holding it, which drops every mention.
                MentionableComment = new MentionableComment(Array.Empty<ICommentPart>());
                MentionableComment.FullCommentPartList.Add(new CommentText(newText));
            }

            // Assigning a new instance built from the current one runs the setter, which writes
            // Text and raises PropertyChanged.
            MentionableComment = new MentionableComment(MentionableComment);

            Text = MentionableComment.Text;

            // After an addition the caret is moved by the change index plus the added length;
            // PositionAndShowCaret adds to the current caret rather than setting it.
            if (diff.Item2 == TextChangeAction.Addition)
            {
                PositionAndShowCaret(diff.Item4.Value + diff.Item1.Length);
            }
            else if (diff.Item2 == TextChangeAction.Deletion && Text.Length == 1)
            {
                PositionAndShowCaret(Text.Length);
            }

            MentionableCommentBody = MentionableComment.ConvertToCommentBody();
        }
        /// <summary>
        /// Builds the filter from the text after the '@' at changingMentionIndexValue. The tail is
        /// split on spaces, CR and LF; only the first 2 × mentionSpaceCount + 1 tokens are read,
        /// space tokens are kept up to mentionSpaceCount, and CR and LF tokens are dropped.
        /// Example: tokens 'ann', ' ', 'lee', ' ', 'x' with one counted space give size 3 and the
        /// filter 'ann lee'.
        /// </summary>
        private void FilterUsersByMentionText(string newText, int changingMentionIndexValue, int mentionSpaceCount)
        {
            var newFilterText = string.Empty;
            var splitString = newText.Substring(changingMentionIndexValue + 1, newText.Length - 1 - changingMentionIndexValue).SplitAndKeepDelimiters(' ', '\r', '\n');
            var spaceCountForFilter = 0;
            var splitStringSize = mentionSpaceCount * 2 + 1; // add two to account for names with spaces, add an extra for the being of the string
            for (var i = 0; i < splitStringSize; i++)
            {
                if (i < splitString.Count)
                {
                    var splitText = splitString[i];
                    if (splitText == " " && spaceCountForFilter < mentionSpaceCount)
                    {
                        spaceCountForFilter++;
                        newFilterText += splitText;
                    }
                    else if (splitText != " " && splitText != "\n" && splitText != "\r")
                        newFilterText += splitText;
                }
            }

            SetFilteredItems(newFilterText);
        }

        /// <summary>
        /// Refills FilteredItems in place: an empty filter lists every user in its original order,
        /// otherwise names containing the filter, compared in lowercase, sorted by name. The first
        /// match becomes SelectedFilteredItem; with no match the previous selection stays.
        /// </summary>
        private void SetFilteredItems(string newFilterText)
        {
            _filterText = newFilterText.ToLower();
            FilteredItems.Clear();

            var items = _filterText == string.Empty
                ? MentionableUsers.AsEnumerable()
                : MentionableUsers.Where((user) => user.Name.ToLower().Contains(_filterText)).OrderBy(user => user.Name);

            foreach (var user in items)
            {
                FilteredItems.Add(user);
            }

            if (FilteredItems.Any())
            {
                SelectedFilteredItem = FilteredItems.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the string without the characters from startIndex up to but not including
        /// endIndex, by joining the pieces [0, start) and [end, length). Example: ('hello', 1, 3)
        /// gives 'h' + 'lo' = 'hlo'.
        /// </summary>
        private static string DropCharsBetweenIndexes(int startIndex, int endIndex, string stringToSplit)
        {
            var splitIndexes = new List<int> { 0, startIndex, endIndex, stringToSplit.Length };
            var splitStrings = new List<string>();
            for (var i = 0; i < splitIndexes.Count - 1; i++)
            {
                if (i != 1)
                {
                    splitStrings.Add(stringToSplit.Substring(splitIndexes[i], splitIndexes[i + 1] - splitIndexes[i]));
                }
            }

            return string.Join(string.Empty, splitStrings.ToArray());
        }

        private (ICommentPart commentPart, int? commentPartStartIndex, int? commentIndex) FindChangingIndexesForAdditions(int changingIndex)
        {
            var startingPointForCommentPart = 0;
            (ICommentPart commentPart, int? commentPartStartIndex, int? commentIndex) commentIndexInfo = (null, null, null);

            for (var commentIndex = 0; commentIndex < MentionableComment.FullCommentPartList.Count; commentIndex++)
            {
                var currentCommentPart = MentionableComment.FullCommentPartList[commentIndex];
                var endingPointForCommentPart = startingPointForCommentPart + currentCommentPart.Text.Length;

                if (endingPointForCommentPart >= changingIndex)
                {
                    commentIndexInfo.commentPart = MentionableComment.FullCommentPartList[commentIndex];
                    commentIndexInfo.commentIndex = commentIndex;
                    commentIndexInfo.commentPartStartIndex = changingIndex - startingPointForCommentPart;

                    break; // I found what I was looking for!
                }

                startingPointForCommentPart = endingPointForCommentPart;
            }
            return commentIndexInfo;
        }

        private (ICommentPart commentPart, int? commentPartStartIndex, int? commentIndex) FindChangingIndexesForDeletion(int changingIndex)
        {
            var startingPointForCommentPart = 0;
            (ICommentPart commentPart, int? commentPartStartIndex, int? commentIndex) commentIndexInfo = (null, null, null);
            for (var commentIndex = 0; commentIndex < MentionableComment.FullCommentPartList.Count; commentIndex++)
            {
                var currentCommentPart = MentionableComment.FullCommentPartList[commentIndex];
                var endingPointForCommentPart = startingPointForCommentPart + currentCommentPart.Text.Length;

                if (endingPointForCommentPart > changingIndex)
                {
                    commentIndexInfo.commentPart = MentionableComment.FullCommentPartList[commentIndex];
                    commentIndexInfo.commentIndex = commentIndex;
                    commentIndexInfo.commentPartStartIndex = changingIndex - startingPointForCommentPart;

                    break; // I found what I was looking for!
                }

                startingPointForCommentPart = endingPointForCommentPart;
            }

            return commentIndexInfo;
        }

        /// <summary>
        /// Compares old and new text character by character and reports one change: the changed
        /// text, added or removed, the index of the last '@' in the new text at or before the
        /// change, and where the change starts. An empty new text is a deletion of everything at 0;
        /// an equal-length edit falls through to the end and is reported as an empty addition at
        /// the old length.
        /// </summary>
        private (string changedText, TextChangeAction action, int? possibleMentionTagIndex, int? changingIndex) DiffText(string oldText, string newText)
        {
            var oldChars = oldText.ToCharArray();
            var newChars = newText.ToCharArray();
            int? possibleMentionTag = null;
            int? changingIndex = null;

            for (var i = 0; i < oldText.Length; i++)
            {
                if (newChars.Length > i && newChars[i] == '@')
                {
                    possibleMentionTag = i;
                    changingIndex = i;
                }

                // Character Deletion Only
                if (newChars.Length == 0)
                    return (oldText, TextChangeAction.Deletion, 0, 0);

                // Old Chars should always be greater than or equal to new chars
                if (newChars.Length <= i)
                {
                    // The new text is a prefix of the old, so the character at the cut is reported
                    // as deleted at the new length even when more were cut.
                    changingIndex = newChars.Length;
                    return (oldChars[i].ToString(), TextChangeAction.Deletion, possibleMentionTag, changingIndex);
                }

                // Given that Old Chars = 103 chars and New Chars = 102 characters
                // Character Addition or Deletion in the Middle or End of the text
                if (oldChars[i] != newChars[i])
                {
                    // First differing character: the text grew or shrank here.
                    changingIndex = i;
                    // Character Addition in the Middle or End of the text
                    if (newChars.Length > oldChars.Length)
                    {
                        // Insertions are located from the caret rather than the mismatch: with old
                        // 'ab', new 'aXb' and caret 2, the start is 2 - 1 = 1 and the added text
                        // 'X'. When this control's caret reads 0, the inner input box's caret is
                        // used.
                        var caretIndex = CaretIndex;
                        if (caretIndex == 0)
                        {
                            caretIndex = CommentBodyInputTextBox.CaretIndex;
                        }

                        changingIndex = caretIndex - (newChars.Length - oldChars.Length);
                        var action = TextChangeAction.Addition;
                        // Add all the chars in case of a paste
                        var addedText = string.Empty;
                        // Every added character is collected, so a paste is reported as one
                        // addition.
                        for (var any = 0; any < newChars.Length - oldChars.Length; any++)
                        {
                            addedText += newChars[(int)changingIndex + any];
                        }

                        return (addedText, action, possibleMentionTag, changingIndex);
                    }

                    // Character Deletion in the Middle or End of the text
                    if (newChars.Length < oldChars.Length)
                    {
                        // Only the first removed character is reported; CheckForAtMention derives
                        // the full count from the lengths.
                        var action = TextChangeAction.Deletion;
                        string deletedText;
                        if (newChars.Length > i)
                        {
                            deletedText = oldChars[i].ToString();
                        }
                        else
                        {
                            deletedText = oldChars[i].ToString();
                        }
                        return (deletedText, action, possibleMentionTag, changingIndex);
                    }
                }
            }

            // Character Addition at the end of the text or Paste
            var subtractedLength = newChars.Length - oldChars.Length;
            // Reached only when the new text is at least as long and matched the old one over the
            // old length, so the addition is whatever follows the old end.
            var diffText = newText.Substring(oldChars.Length, subtractedLength);

            if (diffText == "@")
            {
                // An appended '@' is itself the mention candidate.
                possibleMentionTag = oldChars.Length;
            }

            changingIndex = oldChars.Length;
            return (diffText, TextChangeAction.Addition, possibleMentionTag, changingIndex);
        }

        #endregion

        #region How Mentions Are Made

        /// <summary>
        /// Handles a pick from the list: the user is placed only while the picker is open, which
        /// also closes it, and the comment body is refreshed either way.
        /// </summary>
        private void OnSelectMentionableUser(VeldalinUser user)
        {
            if (user == null)
                return;
            Focus();

            if (ShowMentions)
            {
                ShowMentions = false;
                PlaceTaggedUserInline(user);
            }

            MentionableCommentBody = MentionableComment.ConvertToCommentBody();
        }

        /// <summary>
        /// Replaces the part that begins at the pending '@' with a Mention of the user, found with
        /// the deletion-style lookup so the part starting at that index is chosen. The comment is
        /// then reassigned, filter state reset, Text rewritten from the parts and the caret moved
        /// by the '@' index plus the mention's length, before the pending index is cleared.
        /// </summary>
        private void PlaceTaggedUserInline(VeldalinUser user)
        {
            var mention = new Mention(user);
            if (_changingMentionIndex == null)
                return;
            var indexInformation = FindChangingIndexesForDeletion((int)_changingMentionIndex);
            var commentIndex = indexInformation.commentIndex;
            if (commentIndex == null)
                return;
            MentionableComment.FullCommentPartList[commentIndex.Value] = mention;

            // This ensures we save the mention to the comment body, just updating the list position doesn't update the mention properly
            MentionableComment = new MentionableComment(MentionableComment);

            _filterText = string.Empty;
            _mentionSpaceCount = 0;

            Text = MentionableComment.Text;
            PositionAndShowCaret((int)_changingMentionIndex + mention.Text.Length);

            _changingMentionIndex = null;

            OnPropertyChanged("MentionableComment");
        }
        #endregion

        #region Controlling The Caret's Position

        /// <summary>
        /// Focuses the inner input box, adds caretIndexPosition to this control's CaretIndex and
        /// copies the result to the inner box so both carets agree.
        /// </summary>
        private void PositionAndShowCaret(int caretIndexPosition)
        {
            CommentBodyInputTextBox.Focus();
            CaretIndex += caretIndexPosition;
            CommentBodyInputTextBox.CaretIndex = CaretIndex;
        }
        #endregion

        #endregion

        #region @ mention users to tag
        private ObservableCollection<VeldalinUser> _filteredItems;
        /// <summary>
        /// Users currently offered by the picker. A fresh collection is assigned when the picker
        /// opens and is then refilled in place by SetFilteredItems, so PropertyChanged fires only
        /// on the assignment.
        /// </summary>
        public ObservableCollection<VeldalinUser> FilteredItems
        {
            get => _filteredItems;
            set
            {
                _filteredItems = value;
                OnPropertyChanged("FilteredItems");
            }
        }

        private VeldalinUser _selectedFilteredItem;
        /// <summary>
        /// User highlighted in the picker; set to the first match after each refilter.
        /// </summary>
        public VeldalinUser SelectedFilteredItem
        {
            get => _selectedFilteredItem;
            set
            {
                _selectedFilteredItem = value;
                OnPropertyChanged("SelectedFilteredItem");
            }
        }
        #endregion
    }
}
