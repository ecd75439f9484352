/*
 * Runs the Veldalin ribbon tab, where each button press arrives as a command string in
 * ExecuteCommand. For pane buttons, ExecuteCommand shows and activates the matching dock pane,
 * marks the button checked and publishes notifications over PubSub. Command strings map to dock
 * pane plugin records through _panes. The toggle state of the four pane buttons lives in the
 * static CheckedButtons table, which CanExecuteCommand reads back together with feature flags when
 * the ribbon asks for button state. Dock panes call the static SetButtonToChecked when they load
 * and Close when the user hides them; Close and the static ExecuteCommand find the loaded ribbon
 * plugin and reuse the same command strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Integration;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Vdc.Navisworks
{
    /// <summary>
    ///     This plugin executes an action when its button in the ribbon is pressed.
    /// </summary>
    /// <remarks>
    ///     In addition to the plugin attribute, this class exposes the <i>Command</i> attribute
    ///     which is less relevant to plugins which are not menu commands.
    /// </remarks>
    [Plugin("Veldalin.Vdc.Navisworks.PluginRibbon", "PRCR", DisplayName = "VeldalinRibbon")]
    [RibbonLayout("PluginRibbon.xaml")]
    [RibbonTab("ID_CustomTab_1", LoadForCanExecute = true, DisplayName = "Veldalin")]
    [Command(
        "Issue Activity",
        CanToggle = true,
        LargeIcon = "Images/IconActivity.png",
        ToolTip = "Show or hide Veldalin Coordination Issues Activity view."
    )]
    [Command(
        "Issues",
        CanToggle = true,
        LargeIcon = "Images/IconIssues.png",
        ToolTip = "Show or hide Veldalin Coordination Issues tool."
    )]
    [Command(
        "Archive NWD",
        LargeIcon = "Images/IconArchive.png",
        ToolTip = "Archive the current version of the file as an NWD with viewpoints containing Veldalin Coordination Issues to your local machine."
    )]
    [Command(
        "Publish",
        CanToggle = true,
        LargeIcon = "Images/IconModels.png",
        ToolTip = "View, publish, and manage model files in Veldalin."
    )]
    [Command(
        "Settings",
        CanToggle = true,
        LargeIcon = "Images/IconSettings.png",
        ToolTip = "Settings"
    )]
    [Command(
        "Clash Manager",
        CanToggle = false,
        LargeIcon = "Images/IconClashManager.png",
        ToolTip = @"Clash grouping and analysis tool. Save over a day a week! Connect clashes to issues in Veldalin with automatic status updating."
    )]
    public class PluginRibbonCommandHandler : CommandHandlerPlugin
    {
        /// <summary>
        /// Keys are the ribbon command strings that own a pane, and SetPaneToVisible and "Off"
        /// index only by these four keys. The records are looked up when the handler is
        /// constructed, but each pane itself loads later through TryLoadPlugin.
        /// </summary>
        private readonly Dictionary<string, PluginRecord> _panes = new Dictionary<string, PluginRecord>
        {
            {"Issue Activity", Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.ActivityDockPane.PRCR")},
            {"Issues", Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.PluginDockPane.PRCR")},
            {"Settings", Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.SettingsDockPane.PRCR")},
            {"Publish", Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.ModelsDockPane.PRCR")}
        };

        /// <summary>
        /// The field initializers, including the _panes plugin lookups, have already run before
        /// this body starts.
        /// </summary>
        public PluginRibbonCommandHandler()
        {
            // Hooked before any Veldalin.Design type is touched so the runtime can find that DLL
            // beside this assembly.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainAssemblyResolve;

            // Load Access token when the Ribbon gets loaded
            // This prevents a deadlock because we respond to a synchronous PubSub event where the token manager can be loading asynchronously
            var unused = OAuthHelper.Instance.AccessToken;
        }

        /// <summary>
        /// Returning null tells the runtime this handler did not resolve the request, so the load
        /// continues to fail normally or another resolver answers.
        /// </summary>
        private Assembly CurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Requests whose names contain "resources" are skipped so satellite resource lookups
            // are not answered with the main DLL.
            if (args.Name.Contains("Veldalin.Design") && !args.Name.Contains("resources"))
            {
                // The DLL is looked for only in the folder of the assembly running this code; if
                // the file is absent, the method falls through to return null.
                var assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                assemblyLocation = Path.Combine(assemblyLocation, "Veldalin.Design.dll");
                if (File.Exists(assemblyLocation))
                {
                    return Assembly.LoadFrom(assemblyLocation);
                }
            }

            return null;
        }

        public override int ExecuteCommand(string command, params string[] parameters)
        {
            // Under Automation every command is refused with NotHandled and an error log, before
            // any pane, dialog or notification is touched.
            if (Application.IsAutomated)
            {
                LogHelper.Log.Error("Invalid when running using Automation", null);
                return ReturnCode.NotHandled;
            }

            // Decide which button was pressed
            switch (command)
            {
                // Each pane button shows its own pane, then publishes CalibrateCancel with the
                // DrawingAndModel source.
                case "Issue Activity":
                    SetPaneToVisible(command);
                    PubSub.Instance.Publish(Notification.CalibrateCancel, CalibrationSource.DrawingAndModel);
                    break;
                // Archive has no pane of its own: it opens the Issues pane, which also checks the
                // Issues button, then publishes SaveArchive for subscribers; it sends no
                // CalibrateCancel.
                case "Archive NWD":
                    SetPaneToVisible("Issues");
                    PubSub.Instance.Publish(Notification.SaveArchive);
                    break;
                case "Settings":
                    SetPaneToVisible(command);
                    PubSub.Instance.Publish(Notification.CalibrateCancel, CalibrationSource.DrawingAndModel);
                    break;
                case "Publish":
                    SetPaneToVisible(command);
                    PubSub.Instance.Publish(Notification.CalibrateCancel, CalibrationSource.DrawingAndModel);
                    break;
                case "Issues":
                    SetPaneToVisible(command);
                    PubSub.Instance.Publish(Notification.CalibrateCancel, CalibrationSource.DrawingAndModel);
                    break;
                // Clash Manager switches to a ribbon tab found by id; a disabled tab is reported
                // to the user as a model not associated with a Veldalin project.
                case "Clash Manager":
                {
                    // native Navisworks Clash Tab
                    var naTab = Autodesk.Windows.ComponentManager.Ribbon.FindTab("Veldalin.Plugins.Navisworks.Clash.Tab");
                    if (naTab != null)
                    {
                        if (naTab.IsEnabled)
                        {
                            Autodesk.Windows.ComponentManager.Ribbon.ActiveTab = naTab;
                        }
                        else
                        {
                            MessageBox.Show(
                                @"In order to utilize the Clash Manager features the current model must be associated to a Veldalin project via the Settings button.",
                                @"File not associated with Veldalin Project", MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            // Reruns this method with "Settings", which opens the Settings pane
                            // and cancels calibration just as pressing that button would.
                            ExecuteCommand("Settings");
                        }
                    }
                    else
                    {
                        // When the tab is absent, OK opens the download page in the default
                        // browser, and Cancel does nothing.
                        if (MessageBox.Show(
                            @"The Veldalin BIM Plugins must be installed in order to use the Clash Manager. Please click OK to be taken to the download website.",
                            @"Install the Veldalin BIM Plugins", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) ==
                        DialogResult.OK)
                        {
                            Process.Start("https://support.vendor.example/faq/plugin-overview");
                        }
                    }

                    break;
                }
                // "Off" reads its button names from parameters, and Close passes exactly one. Each
                // name must be a key of both CheckedButtons and _panes, because both indexers
                // throw on an unknown key.
                case "Off":
                    foreach (string parameter in parameters)
                    {
                        CheckedButtons[parameter] = false;
                        // LoadedPlugin is used instead of TryLoadPlugin, so a pane that was never
                        // loaded is not loaded only to be hidden. Its button is unchecked either
                        // way.
                        var plugin = _panes[parameter].LoadedPlugin as DockPanePlugin;
                        if (plugin != null)
                        {
                            plugin.Visible = false;
                        }
                    }

                    break;
            }

            // Commands that match no case also reach this line and are reported as Handled.
            return ReturnCode.Handled;
        }

        /// <summary>
        /// For example, "Settings" loads the SettingsDockPane record if needed, shows and activates
        /// it, checks the Settings button and publishes RibbonButtonPressed with "Settings" and
        /// true.
        /// </summary>
        private void SetPaneToVisible(string command)
        {
            var plugin = _panes[command].TryLoadPlugin() as DockPanePlugin;

            if (plugin != null)
            {
                plugin.Visible = true;
                plugin.ActivatePane();
            }

            // The button is checked even when the pane could not be loaded, so the ribbon shows it
            // toggled on in that case too.
            CheckedButtons[command] = true;

            PubSub.Instance.Publish(Notification.RibbonButtonPressed, command, true);
        }

        public override CommandState CanExecuteCommand(string commandId)
        {
            // Commands not listed below, such as "Clash Manager", stay visible and enabled and
            // leave IsChecked at its default.
            var returnState = new CommandState {IsVisible = true, IsEnabled = true};

            // Controls whether a button is enabled, disabled and which tab it goes to
            switch (commandId)
            {
                case "Issue Activity":
                {
                    // The show-coordination-issues flag controls both Issue Activity and Issues,
                    // so the two buttons always appear and disappear together.
                    bool showIssueActivity = LdFlagsManager.Instance.GetFlag("show-coordination-issues");
                    returnState.IsChecked = CheckedButtons["Issue Activity"];
                    returnState.IsVisible = showIssueActivity;
                    returnState.IsEnabled = showIssueActivity;
                    break;
                }
                case "Issues":
                {
                    bool showIssueActivity = LdFlagsManager.Instance.GetFlag("show-coordination-issues");
                    returnState.IsChecked = CheckedButtons["Issues"];
                    returnState.IsVisible = showIssueActivity;
                    returnState.IsEnabled = showIssueActivity;
                    break;
                }
                case "Publish":
                {
                    bool showModelPublish = LdFlagsManager.Instance.GetFlag("show-model-publishing");
                    returnState.IsChecked = CheckedButtons["Publish"];
                    returnState.IsVisible = showModelPublish;
                    returnState.IsEnabled = showModelPublish;
                    break;
                }

                case "Settings":
                {
                    bool isSettings = LdFlagsManager.Instance.GetFlag("show-settings");
                    returnState.IsChecked = CheckedButtons["Settings"];
                    returnState.IsVisible = isSettings;
                    returnState.IsEnabled = isSettings;
                    break;
                }
                // Archive NWD is not a toggle, so its IsChecked is never set from CheckedButtons.
                case "Archive NWD":
                {
                    bool isCreateNWD = LdFlagsManager.Instance.GetFlag("show-archive-nwd");
                    returnState.IsVisible = isCreateNWD;
                    returnState.IsEnabled = isCreateNWD;
                    break;
                }
            }

            return returnState;
        }

        /// <summary>
        /// Set to checked.
        /// </summary>
        /// <param name="button">
        /// The button.
        /// </param>
        public static void SetButtonToChecked(RibbonButton button)
        {
            // Maps the enum to the command keys: Activity is "Issue Activity" and Models is
            // "Publish". Enum values without a case change nothing.
            switch (button)
            {
                case RibbonButton.Activity:
                    CheckedButtons["Issue Activity"] = true;
                    break;
                case RibbonButton.Settings:
                    CheckedButtons["Settings"] = true;
                    break;
                case RibbonButton.Issues:
                    CheckedButtons["Issues"] = true;
                    break;
                case RibbonButton.Models:
                    CheckedButtons["Publish"] = true;
                    break;
            }
        }

        /// <summary>
        /// Static so dock panes can update button state without a handler instance. It holds only
        /// the four pane buttons, and every handler instance shares it.
        /// </summary>
        private static readonly Dictionary<string, bool> CheckedButtons = new Dictionary<string, bool>()
        {
            {"Issue Activity", false},
            {"Issues", false},
            {"Publish", false},
            {"Settings", false}
        };


        /// <summary>
        /// Called from a dock pane's OnVisibleChanged when the pane becomes hidden. It finds the
        /// registered ribbon plugin and, if it is loaded, runs "Off" for that one button; otherwise
        /// it only logs.
        /// </summary>
        public static void Close(RibbonButton button)
        {
            var plugin = Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.PluginRibbon.PRCR").LoadedPlugin as PluginRibbonCommandHandler;
            if (plugin != null)
            {
                switch (button)
                {
                    case RibbonButton.Activity:
                        plugin.ExecuteCommand("Off", "Issue Activity");
                        break;
                    case RibbonButton.Settings:
                        plugin.ExecuteCommand("Off", "Settings");
                        break;
                    case RibbonButton.Issues:
                        plugin.ExecuteCommand("Off", "Issues");
                        break;
                    case RibbonButton.Models:
                        plugin.ExecuteCommand("Off", "Publish");
                        break;
                }
            }
            else
            {
                LogHelper.Log.Error("Method Close Unable to load PluginRibbonCommandHandler", null);
            }
        }

        /// <summary>
        /// Presses a pane button from code by routing through the instance ExecuteCommand with the
        /// same mapping as Close. Archive NWD and Clash Manager have no enum case here.
        /// </summary>
        public static void ExecuteCommand(RibbonButton button)
        {
            var plugin = Application.Plugins.FindPlugin("Veldalin.Vdc.Navisworks.PluginRibbon.PRCR").LoadedPlugin as PluginRibbonCommandHandler;
            if (plugin != null)
            {
                switch (button)
                {
                    case RibbonButton.Activity:
                        plugin.ExecuteCommand("Issue Activity");
                        break;
                    case RibbonButton.Settings:
                        plugin.ExecuteCommand("Settings");
                        break;
                    case RibbonButton.Issues:
                        plugin.ExecuteCommand("Issues");
                        break;
                    case RibbonButton.Models:
                        plugin.ExecuteCommand("Publish");
                        break;
                }
            }
            else
            {
                LogHelper.Log.Error("Method ExecuteCommand Unable to load PluginRibbonCommandHandler", null);
            }
        }
    }
}
