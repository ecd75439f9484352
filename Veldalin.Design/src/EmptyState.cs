using System;
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Design
{
    /// <summary>
    /// A templated placeholder. Its template is expected to bind to Title, Description and
    /// ImageSource.
    /// </summary>
    public class EmptyState : Control
    {
        /// <summary>
        /// The <see cref="DependencyProperty"/> for <see cref="Compact"/>.
        /// </summary>
        public static readonly DependencyProperty CompactProperty = DependencyProperty.Register(
            "Compact",
            typeof(bool),
            typeof(EmptyState),
            new FrameworkPropertyMetadata(false, OnCompactChanged));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for <see cref="Description"/>.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description",
            typeof(string),
            typeof(EmptyState),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for <see cref="Image"/>.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image",
            typeof(EmptyStateImage),
            typeof(EmptyState),
            new FrameworkPropertyMetadata(EmptyStateImage.Custom, OnImageChanged));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for <see cref="ImageSource"/>.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource",
            typeof(Uri),
            typeof(EmptyState),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for <see cref="Title"/>.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(EmptyState),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Relative <see cref="Uri"/> for no items stock image.
        /// </summary>
        private static readonly Uri _noItemsUri = new Uri("/Veldalin.Design;component/Assets/EmptyState.NoItemsWithCreatePermissions.svg", UriKind.Relative);

        /// <summary>
        /// Relative <see cref="Uri"/> for compact no items stock image.
        /// </summary>
        private static readonly Uri _noItemsCompactUri = new Uri("/Veldalin.Design;component/Assets/EmptyState.NoItemsWithCreatePermissions.Compact.svg", UriKind.Relative);

        /// <summary>
        /// Relative <see cref="Uri"/> for no items without create permission stock image.
        /// </summary>
        private static readonly Uri _noItemsWithoutCreatePermissionsUri = new Uri("/Veldalin.Design;component/Assets/EmptyState.NoItemsWithoutCreatePermissions.svg", UriKind.Relative);

        /// <summary>
        /// Relative <see cref="Uri"/> for compact no items without create permission stock image.
        /// </summary>
        private static readonly Uri _noItemsWithoutCreatePermissionsCompactUri = new Uri("/Veldalin.Design;component/Assets/EmptyState.NoItemsWithoutCreatePermissions.Compact.svg", UriKind.Relative);

        /// <summary>
        /// Relative <see cref="Uri"/> for no results stock image.
        /// </summary>
        private static readonly Uri _noResultsUri = new Uri("/Veldalin.Design;component/Assets/EmptyState.NoResults.svg", UriKind.Relative);

        /// <summary>
        /// Relative <see cref="Uri"/> for compact no results stock image.
        /// </summary>
        private static readonly Uri _noResultsCompactUri = new Uri("/Veldalin.Design;component/Assets/EmptyState.NoResults.Compact.svg", UriKind.Relative);

        /// <summary>
        /// Relative <see cref="Uri"/> for recycle bin stock image.
        /// </summary>
        private static readonly Uri _recycleBinUri = new Uri("/Veldalin.Design;component/Assets/EmptyState.RecycleBin.svg", UriKind.Relative);

        static EmptyState()
        {
            // The default style is looked up under the EmptyState type key. A theme style for it
            // must exist, or nothing renders.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EmptyState), new FrameworkPropertyMetadata(typeof(EmptyState)));
        }

        /// <summary>
        /// <c>Default:</c> False.
        /// <para></para>
        /// <c>[Get|Set]</c> Gets or sets whether or not to use the compact style.
        /// </summary>
        public bool Compact
        {
            get { return (bool)GetValue(CompactProperty); }
            set { SetValue(CompactProperty, value); }
        }

        /// <summary>
        /// Gets or sets the description text.
        /// </summary>
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// <c>Default:</c> <see cref="EmptyStateImage.Custom"/>
        /// </summary>
        public EmptyStateImage Image
        {
            get { return (EmptyStateImage)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        public Uri ImageSource
        {
            get { return (Uri)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private static void OnCompactChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (EmptyState)d;
            if (self.Image == EmptyStateImage.Custom)
            {
                return;
            }

            self.UpdateImage();
        }

        private static void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (EmptyState)d;
            self.UpdateImage();
        }

        /// <summary>
        /// Updates the <see cref="ImageSource"/> value based on the given
        /// <see cref="Image"/> value.
        /// </summary>
        private void UpdateImage()
        {
            // The result depends on both Compact and Image. Both change callbacks call this, so
            // the order in which they are set does not matter. For example, Compact=true with
            // Image=NoResults gives the NoResults.Compact asset.
            if (Compact)
            {
                switch (Image)
                {
                    case EmptyStateImage.NoItems:
                        ImageSource = _noItemsCompactUri;
                        break;
                    case EmptyStateImage.NoItemsWithoutCreatePermissions:
                        ImageSource = _noItemsWithoutCreatePermissionsCompactUri;
                        break;
                    case EmptyStateImage.NoResults:
                        ImageSource = _noResultsCompactUri;
                        break;
                    case EmptyStateImage.RecycleBin:
                        // RecycleBin has only one asset, so the compact and full layouts share it.
                        ImageSource = _recycleBinUri;
                        break;
                    default:
                        // Custom and any unlisted value clear ImageSource. Switching to Custom
                        // therefore drops a stock image, but it also drops any custom source set
                        // earlier.
                        ImageSource = null;
                        break;
                }

                return;
            }

            switch (Image)
            {
                case EmptyStateImage.NoItems:
                    ImageSource = _noItemsUri;
                    break;
                case EmptyStateImage.NoItemsWithoutCreatePermissions:
                    ImageSource = _noItemsWithoutCreatePermissionsUri;
                    break;
                case EmptyStateImage.NoResults:
                    ImageSource = _noResultsUri;
                    break;
                case EmptyStateImage.RecycleBin:
                    ImageSource = _recycleBinUri;
                    break;
                default:
                    ImageSource = null;
                    break;
            }
        }
    }
}
