// Stand-in for the host's AdWindows ribbon (Autodesk.Windows): the ribbon, its tabs and the component manager that holds it.
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Windows
{
    /// <summary>Gives access to the host's ribbon.</summary>
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; set; } = new RibbonControl();
    }

    /// <summary>The ribbon: its tabs and the one shown.</summary>
    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();

        public RibbonTab ActiveTab { get; set; }

        /// <summary>The tab with the given id, or null.</summary>
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }

    public class RibbonTab
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public bool IsEnabled { get; set; } = true;
    }
}
