/*
 * Lets the user link the current coordination issue to an RFI. OnGetRfis fills a plain list of
 * RfiLinkViewItemModel rows shown through a filtered default collection view, which is refreshed
 * by hand after each change. Clicking a row selects it and enables the link button; linking
 * switches to the details view, shows a progress message and asks IssuesMediator for the link, and
 * OnLinkItem swaps that message for a success notice.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public class RfiLinkViewItemModel : BindableBase
    {
        private long _id;
        public long Id
        {
            get => _id;
            set => SetField(ref _id, value);
        }
        private string _subject;
        public string Subject
        {
            get => _subject;
            set => SetField(ref _subject, value);
        }
        private string _fullTitle;
        public string FullTitle
        {
            get => _fullTitle;
            set => SetField(ref _fullTitle, value);
        }
        private string _number;
        public string Number
        {
            get => _number;
            set => SetField(ref _number, value);
        }
        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set => SetField(ref _isVisible, value);
        }
        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;
            set => SetField(ref _isActive, value);
        }

        public RfiLinkViewItemModel(VeldalinRfi rfi)
        {
            Id = rfi.Id;
            Subject = rfi.Subject;
            Number = rfi.Number;
            // Rows start visible so the full list shows before any search.
            IsVisible = true;
            // Example: number 12 and subject Leak give "12. Leak"; a draft with no number gives
            // Resources.Draft followed by the subject.
            FullTitle = rfi.Number != null ? $"{rfi.Number}. {rfi.Subject}" : $"{Resources.Draft} {rfi.Subject}";
        }
    }

    internal class RfiLinkViewModel : BaseViewModel, IOnGetRfis, ISubscriber, IOnLinkItem, IViewChange
    {
        /// <summary>
        /// Set when this view starts a link, so OnLinkItem shows the success notice only for its
        /// own request and only once; cleared after the notice or on reopening the view.
        /// </summary>
        private bool _issueLinked;

        public ICollectionView RfisView { get; }

        [ObservesLazyLoaderProperty] public bool LoadingRfis => lazyLoader.LoadingRfis;

        /// <summary>
        /// The same instance is published for both MessageAdd and MessageRemove.
        /// </summary>
        private readonly FooterItemViewModel _linking = new FooterItemViewModel
            { Icon = FooterItemIcon.Load, Message = $"{Resources.LinkingToRFI}..." };
        private readonly FooterItemViewModel _linked = new FooterItemViewModel
            { Icon = FooterItemIcon.Success, Message = Resources.RFILinkedSuccessfully, Timeout = true };


        /// <summary>
        /// A plain List raises no change events, so RfisView.Refresh is called after every refill
        /// and search.
        /// </summary>
        private readonly List<RfiLinkViewItemModel> _rfis = new List<RfiLinkViewItemModel>();

        public RelayCommand CancelClick { get; }
        public RelayCommand ClearClick { get; }
        public RelayCommand LinkRfiClick { get; }
        public RelayCommand RfiClick { get; }
        public RelayCommand RfiLostFocus { get; }

        private RfiLinkViewItemModel _selectedRfi;

        private bool _linkRfiButtonEnabled;
        public bool LinkRfiButtonEnabled
        {
            get => _linkRfiButtonEnabled;
            set => SetField(ref _linkRfiButtonEnabled, value);
        }

        private string _searchTerm = string.Empty;
        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                if (_searchTerm != value)
                {
                    SetField(ref _searchTerm, value);
                    OnSearch();
                }
            }
        }

        public RfiLinkViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            RfisView = CollectionViewSource.GetDefaultView(_rfis);
            // The filter reads IsVisible, so search results appear only after Refresh.
            RfisView.Filter = item => ((RfiLinkViewItemModel) item).IsVisible;
            LinkRfiButtonEnabled = false;

            CancelClick = new RelayCommand(_ => OnCancelClick());
            ClearClick = new RelayCommand(_ => OnClearClick());
            LinkRfiClick = new RelayCommand(_ => OnLinkRfiClick());
            RfiClick = new RelayCommand(param => OnRfiClick((RfiLinkViewItemModel) param));
            RfiLostFocus = new RelayCommand(_ => OnRfiLostFocus());
        }

        private void OnCancelClick()
        {
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Rfi);
        }

        private void OnClearClick()
        {
            SearchTerm = string.Empty;
        }

        private void OnLinkRfiClick()
        {
            // _selectedRfi is set by OnRfiClick, the same click that enables this button. The flag
            // and progress message are set before the request goes out.
            _issueLinked = true;
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);
            PubSub.Instance.Publish(Notification.MessageAdd, _linking);
            var mediator = new IssuesMediator();
            mediator.LinkItem(
                lazyLoader.BimFile.CompanyId,
                lazyLoader.BimFile.ProjectId,
                lazyLoader.CurrentIssue.Id,
                _selectedRfi.Id
            );
        }

        public void OnLinkItem(CoordinationIssueLinkedItem linkedItem, bool success)
        {
            // The progress message is removed on every reply, success or not; the success notice
            // needs both a successful result and a link started here.
            PubSub.Instance.Publish(Notification.MessageRemove, _linking);
            if (success && _issueLinked)
            {
                _issueLinked = false;
                PubSub.Instance.Publish(Notification.MessageAdd, _linked);
            }
        }

        private void OnSearch()
        {
            // Subject matches case-insensitively, while Number is compared with the lowercased
            // term as it stands; an empty term shows every row.
            var term = SearchTerm.ToLower();
            foreach (var rfi in _rfis)
            {
                var isVisible = rfi.Subject.ToLower().Contains(term);
                if (rfi.Number != null)
                {
                    isVisible |= rfi.Number.Contains(term);
                }
                rfi.IsVisible = isVisible;
            }
            RfisView.Refresh();
        }

        public void ViewChange(PluginView view)
        {
            if (view.Equals(PluginView.RfiLink))
            {
                // Each opening reloads the RFIs and keeps the link button off until a row is
                // clicked.
                lazyLoader.LazyLoadRfis();
                LinkRfiButtonEnabled = false;
                _issueLinked = false;
            }
        }

        private void OnRfiClick(RfiLinkViewItemModel rfi)
        {
            LinkRfiButtonEnabled = true;
            // Only one row is active at a time: the previous one is turned off first.
            if (_selectedRfi != null)
            {
                _selectedRfi.IsActive = false;
            }
            _selectedRfi = rfi;
            _selectedRfi.IsActive = true;
        }

        private void OnRfiLostFocus()
        {
            // Losing focus only disables the button; the row stays active.
            LinkRfiButtonEnabled = false;
        }

        public void OnGetRfis(VeldalinRfi[] rfis, bool success)
        {
            // Rows are rebuilt from the new array and all start visible; the current search term
            // is not applied to them.
            _rfis.Clear();
            foreach (var rfi in rfis)
            {
                _rfis.Add(new RfiLinkViewItemModel(rfi));
            }
            RfisView.Refresh();
        }
    }
}
