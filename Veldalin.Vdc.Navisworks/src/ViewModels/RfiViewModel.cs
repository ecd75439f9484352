/*
 * Backs a form for drafting an RFI from the current coordination issue. It gathers a subject,
 * question, location, RFI manager, attachments and drawings, and builds a draft RFI when the user
 * creates it. Other views are driven through PubSub notifications. Coming back to the Rfi view
 * loads locations and managers and pre-fills the form from the current issue. A successful post
 * links the new RFI to that issue, and the link notification clears the form. Form validity
 * combines the question text with the IsValid state of the three configurable fields.
 */
using Veldalin.Vdc.Navisworks.Attributes;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.FieldSets;
using Veldalin.Vdc.Utilities.ConfigurableFieldSets.Validators;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    /// <summary>
    /// Takes part in the PubSub flow through the interfaces it implements: drawings arrive in
    /// AddRfiDrawings, post and link results in OnPostRfi and OnLinkItem, and view switches in
    /// ViewChange.
    /// </summary>
    public class RfiViewModel : BaseViewModel, IAddRfiDrawings, ISubscriber, IOnLinkItem, IOnPostRfi, IViewChange
    {

        /// <summary>
        /// Locations and RfiManagers return the lazy loader's own collections; the constructor
        /// re-raises PropertyChanged for them whenever those collections change.
        /// </summary>
        public ObservableCollection<VeldalinLocation> Locations { get => lazyLoader.Locations; }
        public ObservableCollection<VeldalinRfiUser> RfiManagers { get => lazyLoader.RfiManagers; }
        public ObservableCollection<VeldalinRfiAttachment> Attachments { get; } = new ObservableCollection<VeldalinRfiAttachment>();
        public ObservableCollection<VeldalinDrawing> Drawings { get; } = new ObservableCollection<VeldalinDrawing>();


        public RelayCommand AddAttachmentClick { get; }
        public RelayCommand AddDrawingClick { get; }
        public RelayCommand BackClick { get; }
        public RelayCommand CreateClick { get; }
        public RelayCommand DeleteAttachmentClick { get; }
        public RelayCommand DeleteDrawingClick { get; }
        public RelayCommand LinkExistingRfiClick { get; }

        [ObservesLazyLoaderProperty]
        public bool LoadingLocations { get => lazyLoader.LoadingLocations; }
        [ObservesLazyLoaderProperty]
        public bool LoadingRfiManagers { get => lazyLoader.LoadingRfiManagers; }

        /// <summary>
        /// Question is checked by length and the other three through their validators, so the form
        /// is valid only when every one passes; for example an empty question makes it false
        /// whatever the fields hold.
        /// </summary>
        public bool FormIsValid {
            get =>
                Question.Length > 0 &&
                Location.IsValid &&
                RfiManager.IsValid &&
                Subject.IsValid;
        }


        private readonly IConfigurableFieldSetsManager _configurableFieldSetsManager;

        private ConfigurableFieldProperty<VeldalinLocation> _location;
        public ConfigurableFieldProperty<VeldalinLocation> Location { get => _location; set => SetField(ref _location, value, nameof(Location)); }

        private string _question = string.Empty;
        /// <summary>
        /// The callback raises FormIsValid because Question is a plain string with no IsValid event
        /// of its own, unlike the configurable fields.
        /// </summary>
        public string Question { get => _question; set => SetField(ref _question, value, nameof(Question), _ => NotifyPropertyChanged(nameof(FormIsValid))); }
        
        private ConfigurableFieldProperty<VeldalinRfiUser> _rfiManager;
        public ConfigurableFieldProperty<VeldalinRfiUser> RfiManager { get => _rfiManager; set => SetField(ref _rfiManager, value, nameof(RfiManager)); }

        private ConfigurableFieldProperty<string> _subject;
        public ConfigurableFieldProperty<string> Subject { get => _subject; set => SetField(ref _subject, value, nameof(Subject)); }

        /// <summary>
        /// SetupConfigurableFields runs before the commands are built, so Location, RfiManager and
        /// Subject exist by the time any command can fire.
        /// </summary>
        public RfiViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IConfigurableFieldSetsManager configurableFieldSetsManager) : base(lazyLoader, logger)
        {
            _configurableFieldSetsManager = configurableFieldSetsManager;

            SetupConfigurableFields();

            AddAttachmentClick = new RelayCommand((_) => OnAddAttachmentClick());
            AddDrawingClick = new RelayCommand((_) => OnAddDrawingClick());
            BackClick = new RelayCommand((_) => OnBackClick());
            CreateClick = new RelayCommand((_) => OnCreateClick());
            DeleteAttachmentClick = new RelayCommand((param) => OnDeleteAttachmentClick((VeldalinRfiAttachment)param));
            DeleteDrawingClick = new RelayCommand((param) => OnDeleteDrawingClick((VeldalinDrawing)param));
            LinkExistingRfiClick = new RelayCommand((_) => OnLinkExistingRfiClick());

            // These subscriptions make views bound to Locations and RfiManagers refresh as the
            // lazy loader fills its collections.
            lazyLoader.Locations.CollectionChanged += Locations_CollectionChanged;
            lazyLoader.RfiManagers.CollectionChanged += RfiManagers_CollectionChanged;
        }

        

        private void Locations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => NotifyPropertyChanged(nameof(Locations));
        private void RfiManagers_CollectionChanged(object send, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => NotifyPropertyChanged(nameof(RfiManagers));


        private void OnCreateClick()
        {
            _logger.Debug($"Creating RFI: {_subject.Value}");
            // Each drawing becomes an attachment with its PDF URL and a fresh GUID-named .pdf temp
            // path, so two drawings with the same title never share a file.
            foreach (VeldalinDrawing drawing in Drawings)
            {
                string path = $"{SettingsHelper.GetTempPath()}/{Guid.NewGuid().ToString()}.pdf";
                Attachments.Add(new VeldalinRfiAttachment { Url = drawing.PdfUrl, Name = drawing.Title, Path = path });
            }

            // A missing location or manager value is sent as id 0, and the RFI is always posted as
            // a draft.
            VeldalinRfi rfi = new VeldalinRfi
            {
                Subject = Subject.Value,
                Question = new VeldalinRfiQuestion
                {
                    Body = Question,
                    Attachments = Attachments.ToArray(),
                },
                IsDraft = true,
                LocationId = _location.Value?.Id ?? 0,
                RfiManagerId = _rfiManager.Value?.Id ?? 0,
            };

            // ToArray above copied the attachments, so ClearFields can run after both publishes
            // without emptying the RFI just sent.
            PubSub.Instance.Publish(Notification.PostRfi, rfi);

            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Details);

            ClearFields();
        }

        /// <summary>
        /// Discards the form without posting anything.
        /// </summary>
        private void OnBackClick()
        {
            ClearFields();
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
        }

        private void OnAddAttachmentClick()
        {
            // Cancelling the dialog adds nothing; a chosen file is added with only a local path
            // and name and no URL.
            OpenFileDialog dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Attachments.Add(new VeldalinRfiAttachment
                {
                    Path = dialog.FileName,
                    Name = System.IO.Path.GetFileName(dialog.FileName)
                });
            }
        }

        private void OnAddDrawingClick()
        {
            // Chosen drawings come back later through AddRfiDrawings.
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.RfiAddDrawing);
        }

        private void OnDeleteAttachmentClick(VeldalinRfiAttachment attachment)
        {
            Attachments.Remove(attachment);
        }

        private void OnDeleteDrawingClick(VeldalinDrawing drawing)
        {
            Drawings.Remove(drawing);
        }

        private void OnLinkExistingRfiClick()
        {
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.RfiLink);
        }


        /// <summary>
        /// Resets every input the form holds, including the drawings that OnCreateClick has already
        /// turned into attachments.
        /// </summary>
        private void ClearFields()
        {
            Attachments.Clear();
            Drawings.Clear();
            Subject.ResetValue();
            Question = string.Empty;
            RfiManager.ResetValue();
            Location.ResetValue();
        }

        /// <summary>
        /// Pre-fills the form from an issue. Locations are matched by id, and because the loop uses
        /// continue rather than break, the last match wins. If nothing matches, Location keeps its
        /// current value.
        /// </summary>
        public void SetupIssue(CoordinationIssue issue)
        {
            // Pre-fill location
            foreach (VeldalinLocation location in lazyLoader.Locations)
            {
                if (location.Id == issue.Location?.Id)
                {
                    Location.Value = location;
                    continue;
                }
            }

            // Setup attachments based off selected viewpoint
            Attachments.Clear();
            // Any exception, such as a viewpoint with no snapshot, stops the loop and is logged,
            // and the attachments added before it stay in the list.
            try
            {
                foreach (CoordinationIssueViewpoint viewpoint in issue.Viewpoints)
                {
                    string path = GetTempFilePath(viewpoint.Snapshot.Name);
                    Attachments.Add(new VeldalinRfiAttachment
                    {
                        Url = viewpoint.Snapshot.Url,
                        Path = path,
                        Name = viewpoint.Snapshot.Name,
                    });
                }
                foreach (CoordinationIssueAttachment attachment in issue.Attachments)
                {
                    string path = GetTempFilePath(attachment.Name);
                    Attachments.Add(new VeldalinRfiAttachment
                    {
                        Url = attachment.Url,
                        Path = path,
                        Name = attachment.Name,
                    });
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Could not download snapshot image data for RFI attachments:", ex);
            }
        }

        /// <summary>
        /// Keeps only the file-name part of the name, so "shots/view1.png" becomes "view1.png"
        /// under the temp path. A null, blank or dots-only name falls back to a GUID; for example
        /// ".." trims to an empty string and so gets one.
        /// </summary>
        private static string GetTempFilePath(string name)
        {
            string fileName = System.IO.Path.GetFileName(name ?? string.Empty);
            if (fileName.Trim().Trim('.').Length == 0)
            {
                fileName = Guid.NewGuid().ToString();
            }
            return System.IO.Path.Combine(SettingsHelper.GetTempPath(), fileName);
        }

        /// <summary>
        /// On success the posted RFI is linked to the current issue through the mediator; a failed
        /// post is ignored here.
        /// </summary>
        public void OnPostRfi(VeldalinRfi rfi, bool success)
        {
            if (success)
            {
                new IssuesMediator().LinkItem(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, lazyLoader.CurrentIssue.Id, rfi.Id);
            }
        }
        
        /// <summary>
        /// Only the Rfi view triggers loading and pre-filling, so each visit to the form re-reads
        /// the current issue.
        /// </summary>
        public void ViewChange(PluginView view)
        {
            if (view.Equals(PluginView.Rfi))
            {
                lazyLoader.LazyLoadLocations();
                lazyLoader.LazyLoadRfiManagers();
                SetupIssue(lazyLoader.CurrentIssue);
            }
        }

        /// <summary>
        /// Deduplicates by DrawingId against Drawings as it grows, so duplicates within the same
        /// array are dropped too; [A(id 1), B(id 1)] adds only A.
        /// </summary>
        public void AddRfiDrawings(VeldalinDrawing[] drawings)
        {
            foreach (VeldalinDrawing drawing in drawings)
            {
                // don't add drawings that are already here
                if (Drawings.All(d => d.DrawingId != drawing.DrawingId))
                {
                    Drawings.Add(drawing);
                }
            }
        }

        /// <summary>
        /// Clears the form whenever the link concerns the current issue, whether or not the link
        /// succeeded.
        /// </summary>
        public void OnLinkItem(CoordinationIssueLinkedItem linkedItem, bool success)
        {
            if (lazyLoader.CurrentIssue.Id.Equals(linkedItem.CoordinationIssueId))
            {
                ClearFields();
            }
        }

        /// <summary>
        /// If GetRfiFields throws KeyNotFoundException, the error is logged and the three
        /// properties stay null. In that case no validity handlers are attached and there is no
        /// ConfigurableFieldSetsChanged subscription.
        /// </summary>
        private void SetupConfigurableFields()
        {
            try
            {
                RfiFieldSet rfiFieldSet = _configurableFieldSetsManager.GetRfiFields();

                Location =
                    new ConfigurableFieldProperty<VeldalinLocation>(
                        rfiFieldSet.LocationId,
                        new VeldalinLocation(),
                        new VeldalinLocationHasActualIdValidator());

                RfiManager =
                    new ConfigurableFieldProperty<VeldalinRfiUser>(
                        rfiFieldSet.RfiManagerId,
                        new VeldalinRfiUser(),
                        new VeldalinRfiUserHasActualIdValidator());

                Subject =
                    new ConfigurableFieldProperty<string>(
                        rfiFieldSet.Subject,
                        string.Empty,
                        new StringNotEmptyValueValidator());

                // IsValidChanged turns each field's IsValid change into a FormIsValid
                // notification.
                Location.PropertyChanged += IsValidChanged;
                RfiManager.PropertyChanged += IsValidChanged;
                Subject.PropertyChanged += IsValidChanged;

                // Re-reads the field definitions whenever the manager reports that the field sets
                // changed.
                _configurableFieldSetsManager.ConfigurableFieldSetsChanged += (sender, e) => UpdateConfigurableFields();
            }
            catch (KeyNotFoundException ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Updates the existing property objects in place rather than replacing them, so the
        /// IsValidChanged subscriptions stay attached.
        /// </summary>
        private void UpdateConfigurableFields()
        {
            try
            {
                RfiFieldSet rfiFieldSet = _configurableFieldSetsManager.GetRfiFields();

                Location.UpdateField(rfiFieldSet.LocationId);
                RfiManager.UpdateField(rfiFieldSet.RfiManagerId);
                Subject.UpdateField(rfiFieldSet.Subject);
            }
            catch (KeyNotFoundException ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Other property changes on the fields are ignored; only IsValid affects FormIsValid.
        /// </summary>
        private void IsValidChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsValid")
            {
                NotifyPropertyChanged(nameof(FormIsValid));
            }
        }
    }
}
