/*
 * Sets up the test process and builds Ditto's parts without its window. The static constructor
 * runs before any TestHost member is used. It points LocalApplicationData at a fresh temp root and
 * swaps Ditto's Bugsnag client for one that does not report from the test stage. Internal Ditto
 * types are reached by name through reflection. PipelineContainer migrates the databases, writes
 * developer options aimed at a FakePlatform, and registers the extract pipeline. RunExtractAsync
 * then runs the selected tools in a scope, sends analytics, and saves the error log and file
 * mapping.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using LaunchDarkly.Sdk;
using LaunchDarkly.Sdk.Client;
using LaunchDarkly.Sdk.Client.Interfaces;
using SimpleInjector;
using SimpleInjector.Lifestyles;
using Veldalin.Api;
using Veldalin.Api.Config;
using Veldalin.DB;
using Veldalin.DB.Contexts;
using Veldalin.DB.Repositories;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.Settings;
using Veldalin.Ditto.ToolHandlers.Base;
using Veldalin.Ditto.ViewModels;
using Veldalin.Ditto.ViewModels.Tools.Base;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veldalin.Ditto.Tests
{
    /// <summary>Per-process setup: a temp LocalApplicationData, Bugsnag sending nowhere, helpers to build Ditto's parts.</summary>
    public static class TestHost
    {
        /// <summary>
        /// A new GUID per process keeps each run's databases and files apart from those of earlier
        /// runs.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ditto-tests-" + Guid.NewGuid().ToString("N"));

        static TestHost()
        {
            // Mono's LocalApplicationData follows XDG_DATA_HOME; the databases, logs and user.config go there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Directory.CreateDirectory(Path.Combine(Root, "data"));
            // The release stage "test" is not in NotifyReleaseStages, so this client sends no
            // reports. Both endpoints also point at loopback port 9, and session capture is off.
            var config = new Bugsnag.Configuration("00000000000000000000000000000000")
            {
                Endpoint = new Uri("http://127.0.0.1:9/"),
                SessionEndpoint = new Uri("http://127.0.0.1:9/"),
                ReleaseStage = "test",
                NotifyReleaseStages = new[] { "production" },
                AutoCaptureSessions = false
            };
            // Overwrites BugsnagHelper's private static _client, so Ditto code that reports
            // through that helper uses this configuration.
            DittoType("Helpers.BugsnagHelper").GetField("_client", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Bugsnag.Client(config));
        }

        /// <summary>
        /// The databases and user.config are found here in tests: the data root, then the company,
        /// then the product name from AppInfoHelper.
        /// </summary>
        public static string AppDataDir => Path.Combine(Root, "data", AppInfoHelper.Company, AppInfoHelper.Name);

        public static string NewDir(string name)
        {
            // Names are the given prefix, a hyphen and six hex digits, so repeated calls give
            // distinct folders.
            var dir = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Ditto's (internal) SettingsService.</summary>
        public static ISettingsService NewSettingsService() =>
            (ISettingsService)Activator.CreateInstance(DittoType("Settings.SettingsService"), true);

        /// <summary>An internal type of Veldalin.Ditto, reached by reflection: Mono aborts on a friend-assembly check of a WPF exe.</summary>
        public static Type DittoType(string name) => typeof(MainVm).Assembly.GetType("Veldalin.Ditto." + name, true);

        /// <summary>
        /// Non-public constructors are included, and args choose which constructor overload is
        /// used.
        /// </summary>
        public static object NewDitto(string name, params object[] args) =>
            Activator.CreateInstance(DittoType(name), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        /// <summary>MainVm's start-up migration, run without its window (the constructor needs WPF).</summary>
        public static void MigrateLikeMainVm() =>
            Invoke(FormatterServices.GetUninitializedObject(typeof(MainVm)), "_MigrateDb");

        /// <summary>
        /// Calls a private parameterless instance method. If the method throws, its own exception
        /// is rethrown in place of the reflection wrapper, so tests see the real failure.
        /// </summary>
        private static void Invoke(object target, string method)
        {
            try { target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, null); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>
        /// The extract pipeline registered as MainVm registers it, against the client LoginVm configures from the
        /// developer options; only the error logger differs, as Ditto's marshals onto the WPF dispatcher.
        /// </summary>
        public static Container PipelineContainer(FakePlatform platform, TestErrorLogger errorLogger)
        {
            // Sets the same data location as the static constructor before the migration and
            // settings below run.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            MigrateLikeMainVm();
            var settings = NewSettingsService();
            // Both the API and OAuth point at the fake platform, so every client call lands on it.
            settings.SaveDeveloperOptions(new HostConfigurationOptions("http", "127.0.0.1", platform.Port), new HostConfigurationOptions("http", "127.0.0.1", platform.Port));
            // The PDF service URLs also go to the fake platform; Save persists them after
            // SaveDeveloperOptions.
            settings.DeveloperOptions.EcrionUrl = platform.Url + "/pdf/create";
            settings.DeveloperOptions.PdftsUrl = platform.Url + "/pdfts/api/v1/pdf_reports/";
            settings.DeveloperOptions.Save();

            var container = new Container();
            // The scoped registrations below (ProgressItemVm, AttachmentExtractor and
            // RetryService) can only be resolved inside an async scope, such as the one
            // RunExtractAsync begins.
            container.Options.DefaultScopedLifestyle = new AsyncScopedLifestyle();
            // The same settings instance is shared by every consumer.
            container.Register<ISettingsService>(() => settings, Lifestyle.Singleton);
            // The client is built once, on first resolve, from the saved developer options;
            // scheme, host and port each come from those options.
            container.Register<IVeldalinClient>(() =>
            {
                var options = settings.DeveloperOptions;
                var config = new VeldalinConfig(OAuthInfo.GetClientId(options.VeldalinApiHost, options.VeldalinOAuthHost),
                    OAuthInfo.GetClientSecret(options.VeldalinApiHost, options.VeldalinOAuthHost), OAuthInfo.CallbackUri)
                {
                    UserAgent = AppInfoHelper.BuildUserAgentString(),
                    VeldalinApiUri = new UriBuilder { Scheme = options.VeldalinApiProtocol, Host = options.VeldalinApiHost, Port = options.VeldalinApiPort }.Uri,
                    VeldalinAuthUri = new UriBuilder { Scheme = options.VeldalinOAuthProtocol, Host = options.VeldalinOAuthHost, Port = options.VeldalinOAuthPort }.Uri
                };
                return new VeldalinClient(config);
            }, Lifestyle.Singleton);
            // Offline(false) lets the flag client try to connect, and Init waits up to 15 seconds
            // for it.
            container.Register<ILdClient>(() => LdClient.Init(Configuration.Builder("YOUR_LAUNCHDARKLY_MOBILE_KEY").Offline(false).Build(),
                Context.Builder("user").Build(), TimeSpan.FromSeconds(15)), Lifestyle.Singleton);
            container.Register<LaunchDarklyService>(Lifestyle.Singleton);
            container.Register<AnalyticsService>(Lifestyle.Singleton);
            // Registered without a lifestyle, so each resolve gives a new coordinator.
            container.Register<ExtractsCoordinator>();
            container.Register<EcrionService>(Lifestyle.Singleton);
            container.Register<FileDownloadService>(Lifestyle.Singleton);
            container.Register<ProgressVm>(Lifestyle.Singleton);
            container.Register<ProgressItemVm>(Lifestyle.Scoped);
            container.Register<IApiGatekeeper, ApiGatekeeper>(Lifestyle.Singleton);
            container.Register<IOAuthSessionService, OAuthSessionService>(Lifestyle.Singleton);
            container.Register<EcrionProcessor>(Lifestyle.Transient);
            container.Register<AttachmentProcessor>(Lifestyle.Transient);
            container.Register<DrawingProcessor>(Lifestyle.Transient);
            container.Register<AttachmentExtractor>(Lifestyle.Scoped);
            // Every consumer gets the logger passed in, so the test can read its ErrorLog.
            container.Register<IErrorLogger>(() => errorLogger, Lifestyle.Singleton);
            container.Register<IRetryService, RetryService>(Lifestyle.Scoped);
            // The resolvers are internal, so they are registered by their reflected types.
            container.Register(typeof(IDbContextResolver<ApplicationContext>), DittoType("Data.VeldalinApplicationContextResolver"), Lifestyle.Singleton);
            container.Register(typeof(IDbContextResolver<ExtractAnalyticContext>), DittoType("Data.ExtractAnalyticContextResolver"), Lifestyle.Singleton);
            container.Register<IExtractsRepository, ExtractsRepository>(Lifestyle.Singleton);
            container.Register<IExtractAnalyticRepository, ExtractAnalyticRepository>(Lifestyle.Singleton);
            // MainVm scans the assembly; under Mono GetTypes fails on its WPF types, so the loadable ones are listed.
            Type[] types;
            try { types = typeof(BaseToolVm).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            // Keeps top-level, concrete, non-generic classes from namespaces ending in
            // .ToolHandlers or .ViewModels.
            var concrete = types.Where(t => !t.IsNested && t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition &&
                (t.Namespace.EndsWith(".ToolHandlers") || t.Namespace.EndsWith(".ViewModels"))).ToList();
            // Each tool view model becomes one element of the BaseToolVm collection.
            container.Collection.Register<BaseToolVm>(concrete.Where(t => typeof(BaseToolVm).IsAssignableFrom(t)));
            // Types implementing a closed IToolHandler<> are registered against the open generic,
            // so each closed handler interface resolves to its own collection.
            container.Collection.Register(typeof(IToolHandler<>), concrete.Where(t => t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IToolHandler<>))));
            // Verify builds every registration now, so a missing dependency fails here rather than
            // in the middle of a test.
            container.Verify();
            return container;
        }

        /// <summary>Selects the tools the way ExtractSelectionVm does (ToolTypes rows included) and runs the coordinator in a scope.</summary>
        public static async Task<ExtractsCoordinator> RunExtractAsync(Container container, string outputDirectory, params Type[] toolTypes)
        {
            GlobalCancellation.Reset();
            var repository = container.GetInstance<IExtractsRepository>();
            var tools = container.GetAllInstances<BaseToolVm>().ToList();
            // Only tools whose runtime type is in toolTypes are selected.
            foreach (var tool in tools.Where(t => toolTypes.Contains(t.GetType())))
            {
                tool.IsSelected = true;
                // A ToolTypes row is inserted only when no existing row has this id, so repeated
                // runs do not add it twice.
                if (repository.GetToolTypes().All(t => t.ToolTypeId != tool.ToolTypeId))
                    repository.Insert(tool.ToolTypeId, tool.Name, tool.ToolEngineName);
            }

            // The scoped services used by the coordinator need this scope, which ends when the
            // method returns.
            using (AsyncScopedLifestyle.BeginScope(container))
            {
                var coordinator = container.GetInstance<ExtractsCoordinator>();
                // Company 7 "Acme" and project 42 "Tower", numbered "P-1", are the fixed context
                // for every run.
                await coordinator.ProcessExtract(tools, outputDirectory,
                    new Api.Models.Company { Id = 7, Name = "Acme" }, new Api.Models.Project { Id = 42, Name = "Tower", Number = "P-1" });
                var errorLogger = container.GetInstance<IErrorLogger>();
                // After the run, stored analytics are sent and the error log and rename mappings
                // are saved. The mappings go to ProjectOutputDirectory, which is read from the
                // coordinator only after ProcessExtract.
                container.GetInstance<AnalyticsService>().SendBulkAnalytics();
                errorLogger.SaveErrorsToLogFile();
                errorLogger.SaveFileMapping(coordinator.ProjectOutputDirectory);
                return coordinator;
            }
        }
    }

    /// <summary>Ditto's ErrorLogger minus the WPF dispatcher hop (Mono has no WPF); everything else is the real logger.</summary>
    public sealed class TestErrorLogger : IErrorLogger
    {
        private readonly ErrorLogger _inner = new ErrorLogger();

        /// <summary>
        /// Exposes the inner logger's collection, so HasErrors and SaveErrorsToLogFile see errors
        /// added here.
        /// </summary>
        public ObservableCollection<ErrorLogger.ErrorInfo> ErrorLog => _inner.ErrorLog;

        public Task LogError(string errorMessage, string toolName) => LogError(errorMessage, toolName, null, null);

        public Task LogError(string errorMessage, string toolName, string source, string target)
        {
            // Errors go straight into the shared collection under a lock rather than through the
            // inner logger, and the call completes synchronously.
            lock (ErrorLog) ErrorLog.Add(new ErrorLogger.ErrorInfo(errorMessage, toolName, source, target));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Locking on the inner logger keeps concurrent calls from pipeline tasks from
        /// interleaving.
        /// </summary>
        public void LogInfo(string s) { lock (_inner) _inner.LogInfo(s); }
        public void LogFileMapping(string directory, string fileMapping) { lock (_inner) _inner.LogFileMapping(directory, fileMapping); }
        public bool HasErrors() => _inner.HasErrors();
        public void SaveErrorsToLogFile() => _inner.SaveErrorsToLogFile();
        public void SaveFileMapping(string outputDirectory) => _inner.SaveFileMapping(outputDirectory);
    }
}
