// Example host: does the Navisworks host's part against the stand-in in stubs/ and no more. It registers the plug-in classes,
// loads the event watcher, shows the ribbon buttons by their flags, runs the six ribbon commands and builds the dock panes' controls.
// What needs WPF (the panes' views) or a pipe client (the VDC service) is caught and reported: neither runs under Mono.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Windows;

namespace Veldalin.Vdc.Navisworks.Example
{
    internal static class Program
    {
        private const string Developer = ".PRCR";

        private static int Main(string[] args)
        {
            var pluginAssembly = typeof(PluginRibbonCommandHandler).Assembly;
            var pluginFolder = Path.GetDirectoryName(pluginAssembly.Location);

            // The host opens a document (a file name may be given) and finds the plug-in classes.
            if (args.Length > 0) Application.ActiveDocument.FileName = Path.GetFullPath(args[0]);
            Application.Plugins.AddPluginAssembly(pluginAssembly);
            foreach (var record in Application.Plugins.PluginRecords)
                Console.WriteLine($"plug-in {record.Id} ({record.GetType().Name})");

            var watcher = Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.EventWatcher" + Developer);
            Step("event watcher OnLoaded (flags over the launch_darkly pipe, defaults when it fails)", () => watcher.LoadPlugin());

            // The clash plug-in's ribbon tab, as if that plug-in were installed, so "Clash Manager" can switch to it.
            var clashTab = new RibbonTab { Id = "Veldalin.Plugins.Navisworks.Clash.Tab", Title = "Clash" };
            ComponentManager.Ribbon.Tabs.Add(clashTab);

            var ribbon = Step("ribbon command handler", () => Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.PluginRibbon" + Developer).LoadPlugin()) as CommandHandlerPlugin;
            if (ribbon == null) return 1;

            // The ribbon layout and the button images are read from beside the plug-in.
            var layoutPath = Path.Combine(pluginFolder, "en-US", ribbon.GetType().GetCustomAttribute<RibbonLayoutAttribute>().ResourceName);
            var buttons = XDocument.Load(layoutPath).Descendants().Select(e => (string)e.Attribute("Id")).ToList();
            var commands = ribbon.GetType().GetCustomAttributes<CommandAttribute>().ToList();
            foreach (var command in commands)
                Console.WriteLine($"button '{command.Id}': in layout {buttons.Contains(command.Id)}, image {File.Exists(Path.Combine(pluginFolder, command.LargeIcon))}, {State(ribbon, command.Id)}");

            foreach (var command in commands.Where(c => ribbon.CanExecuteCommand(c.Id).IsEnabled))
                Step($"ExecuteCommand(\"{command.Id}\") returns", () => ribbon.ExecuteCommand(command.Id));
            Console.WriteLine($"clash tab active: {ComponentManager.Ribbon.ActiveTab == clashTab}");

            foreach (var record in Application.Plugins.PluginRecords.OfType<DockPanePluginRecord>())
            {
                var pane = record.LoadedPlugin as DockPanePlugin;
                Console.WriteLine($"pane {record.Id}: loaded {pane != null}, visible {pane?.Visible}, active {pane?.IsActive}");
                if (pane != null) Step($"{record.Name}.CreateControlPane", () => pane.CreateControlPane());
            }

            // The panes' WPF views (Issues, Issue Activity, Models, Settings, drawing) need Windows.
            foreach (var view in new[] { "Views.MainView", "ViewsActivity.ActivityMainView", "ViewsPublish.PublishMainView", "ViewsSettings.SettingsMainView", "ViewsPublish.DrawingView" })
                Step($"WPF view {view}", () => Activator.CreateInstance(pluginAssembly.GetType("Veldalin.Vdc.Navisworks." + view, true)));

            // The user closes the Issues pane: its button is unchecked.
            if (Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.PluginDockPane" + Developer).LoadedPlugin is DockPanePlugin issues)
            {
                issues.Visible = false;
                Console.WriteLine($"Issues pane closed: {State(ribbon, "Issues")}");
            }

            Step("event watcher OnUnloading", () => { watcher.UnloadPlugin(); return null; });
            return 0;
        }

        private static string State(CommandHandlerPlugin ribbon, string id)
        {
            var state = ribbon.CanExecuteCommand(id);
            return $"visible {state.IsVisible}, enabled {state.IsEnabled}, checked {state.IsChecked}";
        }

        private static object Step(string name, Func<object> action)
        {
            try
            {
                var result = action();
                Console.WriteLine($"ok    {name}{(result == null ? string.Empty : ": " + result)}");
                return result;
            }
            catch (Exception e)
            {
                var cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.WriteLine($"fails {name}: {cause.GetType().Name}: {cause.Message.Split('\n')[0]}");
                return null;
            }
        }
    }
}
