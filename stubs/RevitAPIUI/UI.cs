// Stand-in for the host's user interface API (Autodesk.Revit.UI): plug-in and command entry points, ribbon panels and dockable panes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FrameworkElement = System.Windows.FrameworkElement;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    /// <summary>A plug-in the host loads at start-up (named in its .addin manifest).</summary>
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    /// <summary>What a ribbon button runs.</summary>
    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    /// <summary>Gives a dockable pane its content.</summary>
    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }

        public Guid Guid { get; }

        public override bool Equals(object obj) => obj is DockablePaneId other && other.Guid == Guid;

        public override int GetHashCode() => Guid.GetHashCode();
    }

    /// <summary>The host's panes and pane events for one running application.</summary>
    internal class PaneHost
    {
        private static readonly ConditionalWeakTable<Application, PaneHost> Hosts = new ConditionalWeakTable<Application, PaneHost>();

        public readonly Dictionary<DockablePaneId, IDockablePaneProvider> Providers = new Dictionary<DockablePaneId, IDockablePaneProvider>();
        public readonly Dictionary<DockablePaneId, DockablePaneProviderData> Contents = new Dictionary<DockablePaneId, DockablePaneProviderData>();
        public EventHandler<DockableFrameVisibilityChangedEventArgs> VisibilityChanged;

        public static PaneHost Of(Application application) => Hosts.GetValue(application, _ => new PaneHost());
    }

    /// <summary>A registered pane. The first Show asks its provider for the content.</summary>
    public class DockablePane
    {
        private readonly PaneHost _host;
        private readonly DockablePaneId _id;

        internal DockablePane(PaneHost host, DockablePaneId id)
        {
            _host = host;
            _id = id;
        }

        public void Show()
        {
            if (!_host.Contents.ContainsKey(_id))
            {
                var data = new DockablePaneProviderData();
                _host.Providers[_id].SetupDockablePane(data);
                _host.Contents[_id] = data;
            }

            _host.VisibilityChanged?.Invoke(this, new DockableFrameVisibilityChangedEventArgs(_id, true));
        }

        public void Hide() => _host.VisibilityChanged?.Invoke(this, new DockableFrameVisibilityChangedEventArgs(_id, false));
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
    }

    /// <summary>The running application's user interface.</summary>
    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }

        public Application Application { get; }

        public UIDocument ActiveUIDocument => Application.ActiveDocument == null ? null : new UIDocument(Application.ActiveDocument);

        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged
        {
            add => PaneHost.Of(Application).VisibilityChanged += value;
            remove => PaneHost.Of(Application).VisibilityChanged -= value;
        }

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            var host = PaneHost.Of(Application);
            if (!host.Providers.ContainsKey(id))
            {
                throw new ArgumentException("No dockable pane is registered with this id.", nameof(id));
            }

            return new DockablePane(host, id);
        }
    }

    /// <summary>The user interface a plug-in sees while it starts.</summary>
    public class UIControlledApplication
    {
        private readonly Application _application;
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public UIControlledApplication(Application application) { _application = application; }

        public ControlledApplication ControlledApplication => _application;

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            // Panels with the same name are both kept here, whereas Revit throws an
            // ArgumentException when a panel of that name already exists for the application.
            var panel = new RibbonPanel(panelName);
            _panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels() => new List<RibbonPanel>(_panels);

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            // The title is ignored in this stub, while Revit shows it as the pane's caption. A
            // second registration of the same id throws from Dictionary.Add.
            PaneHost.Of(_application).Providers.Add(id, provider);
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = itemData.CreateItem();
            _items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => new List<RibbonItem>(_items);
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }
        public string Text { get; }
        public string ToolTip { get; set; }

        internal abstract RibbonItem CreateItem();
    }

    /// <summary>A button that runs the command class ClassName from the assembly file AssemblyName.</summary>
    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }

        internal override RibbonItem CreateItem() =>
            new PushButton { Name = Name, ItemText = Text, ToolTip = ToolTip, AssemblyName = AssemblyName, ClassName = ClassName };
    }

    public abstract class RibbonItem
    {
        public string Name { get; internal set; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class PushButton : RibbonItem
    {
        public string AssemblyName { get; internal set; }
        public string ClassName { get; internal set; }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        public DockableFrameVisibilityChangedEventArgs(DockablePaneId paneId, bool dockableFrameShown)
        {
            PaneId = paneId;
            DockableFrameShown = dockableFrameShown;
        }

        public DockablePaneId PaneId { get; }
        public bool DockableFrameShown { get; }
    }
}
