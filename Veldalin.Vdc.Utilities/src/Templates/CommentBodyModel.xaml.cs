/*
 * A Label that renders a MentionableComment into a wrapping TextBlock, one Run per comment part.
 * When the Comment dependency property changes, OnCommentPropertyChange clears CommentContainer,
 * adds each part's text, styles mention runs with palette colours and puts a hover popup with the
 * user's details before each mention run, then stores the parts in CommentParts. The built
 * TextBlock is exposed through CommentContainer; this class never assigns it to Content.
 */
namespace Veldalin.Vdc.Utilities.Templates
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Documents;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

	/// <summary>
	/// Model to display a comment in a label that supports bold for mentions
	/// </summary>
	public class CommentBodyModel : Label, INotifyPropertyChanged
    {
        #region DependencyProperty

        public static readonly DependencyProperty CommentProperty =
            DependencyProperty.RegisterAttached("Comment", typeof(MentionableComment), typeof(CommentBodyModel),
                new FrameworkPropertyMetadata(OnCommentPropertyChange));
        #endregion DependencyProperty

        public MentionableComment Comment
        {
            get
            {
                return (MentionableComment)this.GetValue(CommentProperty);
            }

            set
            {
                this.SetValue(CommentProperty, value);
                // Raised only when set through this wrapper; values set by bindings or styles go
                // straight to the dependency property and reach OnCommentPropertyChange without
                // this event.
                this.OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Created once per control and reused; each rebuild clears its inlines instead of making a
        /// new TextBlock, unless CommentContainer is replaced.
        /// </summary>
        private TextBlock _commentContainer = new TextBlock();

        public event PropertyChangedEventHandler PropertyChanged;
        public TextBlock CommentContainer
        {
            get
            {
                return this._commentContainer;
            }
            set
            {
                this._commentContainer = value;
                this.OnPropertyChanged("CommentContainer");
            }
        }

        /// <summary>
        /// Set at the end of each rebuild to the same list instance the comment holds, not a copy.
        /// </summary>
        private IList<ICommentPart> _commentParts;

        public IList<ICommentPart> CommentParts
        {
            get
            {
                return this._commentParts;
            }

            set
            {
                this._commentParts = value;
                this.OnPropertyChanged("CommentParts");
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static void OnCommentPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null comment leaves the previous content in place.
            if (e.NewValue == null)
                return;

            IList<ICommentPart> commentParts = ((MentionableComment)e.NewValue).FullCommentPartList;
            TextBlock containerToBuild = ((CommentBodyModel)d).CommentContainer;
            containerToBuild.TextWrapping = TextWrapping.Wrap;
            containerToBuild.Inlines.Clear();
            // Loads the palette dictionary from this assembly's resources on every rebuild;
            // DecorateRun reads Blue10 and Blue65 from it.
            var resources = (ResourceDictionary) Application.LoadComponent(new Uri("/Veldalin.Vdc.Utilities;component/Templates/ColorPalette.xaml", UriKind.Relative));

            foreach (ICommentPart commentPart in commentParts)
            {
                // Every part becomes one Run with its plain text; a mention shows "@" and the
                // name.
                var run = new Run(commentPart.Text);
                if (commentPart is Mention commentPartIsMention)
                {
                    // The popup goes into the inlines directly before the mention's run, wrapped
                    // in an InlineUIContainer by Inlines.Add, and its trigger watches that run.
                    var userInfoPopup = BuildPopup(commentPartIsMention, run);
		            DecorateRun(run, resources);
                    containerToBuild.Inlines.Add(userInfoPopup);
                }
                containerToBuild.Inlines.Add(run);
            }
            ((CommentBodyModel)d).CommentParts = ((MentionableComment)e.NewValue).FullCommentPartList;
        }

        private static void DecorateRun(Run run, ResourceDictionary palette)
        {
          // A new Style per mention run, setting background Blue10 and foreground Blue65 from the
          // palette.
          Style runStyle = new Style
          {
            TargetType = typeof(Run)
          };
          
          // Add custom looks for mentions
          runStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, palette["Blue10"]));
          runStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, palette["Blue65"]));

          run.Style = runStyle;
					run.Name = "CommentPart";
        }

        private static Popup BuildPopup(Mention mention, Run run)
        {
            // Loads the popup dictionary on every call, once per mention, to read the
            // UserInfoPopup style.
            var userPopup = (ResourceDictionary) Application.LoadComponent(new Uri("/Veldalin.Vdc.Utilities;component/Templates/UserInfoPopup.xaml", UriKind.Relative));

            var userInfoPopup = new UserInfoPopupModel
            {
                User = mention.User,
                Style = (Style)userPopup["UserInfoPopup"]
            };

            // Mouse placement opens the popup at the pointer; AllowsTransparency lets the child
            // draw translucent edges.
            var popup = new Popup
            {
                Child = userInfoPopup,
                Placement = PlacementMode.Mouse,
                AllowsTransparency = true
            };
            
            // Opening waits half a second: the single key frame sets IsOpen to true at 0.5 s.
            var openPopup = new BooleanAnimationUsingKeyFrames { Duration = TimeSpan.FromSeconds(.5) };
            openPopup.KeyFrames.Add(new DiscreteBooleanKeyFrame(true, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(.5))));
            Storyboard.SetTargetProperty(openPopup, new PropertyPath(Popup.IsOpenProperty));
            var openPopupStoryboard = new Storyboard { Name = "OpenPopupStoryBoard" };
            openPopupStoryboard.Children.Add(openPopup);
            
            // Closing sets IsOpen to false after 0.25 s, and HoldEnd keeps it false after the
            // storyboard ends.
            var closePopup = new BooleanAnimationUsingKeyFrames { Duration = TimeSpan.FromSeconds(.25), FillBehavior = FillBehavior.HoldEnd};
            closePopup.KeyFrames.Add(new DiscreteBooleanKeyFrame(false, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(.25))));
            Storyboard.SetTargetProperty(closePopup, new PropertyPath(Popup.IsOpenProperty));
            var closePopupStoryboard = new Storyboard { Name = "ClosePopupStoryBoard", FillBehavior = FillBehavior.HoldEnd};
            closePopupStoryboard.Children.Add(closePopup);

            // Binds to the run's IsMouseOver, so entering the mention starts the open storyboard
            // and leaving it starts the close one; both target the styled Popup itself.
            var dataTriggerRun = new DataTrigger
            {
                Binding = new Binding("IsMouseOver") { Source = run },
                Value = true,
                EnterActions = { new BeginStoryboard { Storyboard = openPopupStoryboard } },
                ExitActions = { new BeginStoryboard { Storyboard = closePopupStoryboard } }
            };

            var popupStyle = new Style(typeof(Popup));
            popupStyle.Triggers.Add(dataTriggerRun);

            var dataTrigger = new DataTrigger
            {
                Binding = new Binding("IsMouseOver") { Source = popup },
                Value = true
            };

            dataTrigger.Setters.Add(new Setter(Popup.IsOpenProperty, true));

            // Applying the style attaches the run-hover trigger to this popup.
            popup.Style = popupStyle;

            return popup;
        }
    }
}
