using System;
using System.ComponentModel;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.ViewModels;
using Veldalin.Vdc.Revit.Views;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Revit
{
    /// <summary>
    /// The application class the host loads (named in Veldalin.Vdc.Revit.addin): adds the ribbon
    /// buttons and the pane, builds the view models once the host is up and starts the login flow
    /// on each opened document. The pane page binds to this object.
    /// </summary>
    public class App : IExternalApplication, IDockablePaneProvider, INotifyPropertyChanged
    {
        public static readonly DockablePaneId PaneId = new DockablePaneId(new Guid("6f1c2a3e-0d5b-4c7e-9a41-3b2d8e5f7c10"));

        public MainViewModel Main { get; private set; }
        public FooterViewModel Footer { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public Result OnStartup(UIControlledApplication application)
        {
            RevitMetadata.VersionName = application.ControlledApplication.VersionName;

            var panel = application.CreateRibbonPanel("Veldalin");
            var assembly = typeof(App).Assembly.Location;
            var locations = panel.AddItem(new PushButtonData(nameof(AddinButton.Locations), Resources.RevitExportLocations, assembly, typeof(LocationsCommand).FullName));
            var gridlines = panel.AddItem(new PushButtonData(nameof(AddinButton.Gridlines), Resources.RevitExportGrids, assembly, typeof(GridlinesCommand).FullName)
            {
                ToolTip = Resources.RevitExportGridsTooltip
            });
            panel.AddItem(new PushButtonData(nameof(AddinButton.Quantities), nameof(AddinButton.Quantities), assembly, typeof(QuantitiesCommand).FullName));

            // The feature flags may hide the Locations and Gridlines buttons; waited for here, as
            // the host is still loading. Without flags both buttons stay.
            try
            {
                LdFlagsManager.Instance.Initialize(() =>
                {
                    locations.Visible = LdFlagsManager.Instance.GetFlag(LdFlagsManagerExtensions.ShowExportLocations);
                    gridlines.Visible = LdFlagsManager.Instance.GetFlag(LdFlagsManagerExtensions.ShowExportGrids);
                }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                LogHelper.Log.Error(ex, "Failed to initialize LdFlagsManager");
            }

            application.RegisterDockablePane(PaneId, "Veldalin", this);

            // MainViewModel needs the running application, which exists only once start-up is over.
            application.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;
            application.ControlledApplication.DocumentOpened += OnDocumentOpened;

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        private void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            Footer = new FooterViewModel();
            PubSub.Instance.Subscribers.Add(Footer);
            Main = new MainViewModel(new UIApplication((Application)sender));

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Footer)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Main)));
        }

        private void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            Main?.OnDocumentOpen();
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = new MainPage { DataContext = this };
        }
    }
}
