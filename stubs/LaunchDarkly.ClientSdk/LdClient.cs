// Stand-in for the LaunchDarkly client SDK's LdClient (package not served here): no flag service is reached; flags are read,
// at each evaluation, from the JSON object of flag key -> value in the file that the LAUNCHDARKLY_FLAGS_FILE environment
// variable names. A flag that the file doesn't hold, or no file, evaluates to the caller's default.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LaunchDarkly.Sdk.Client.Interfaces;

namespace LaunchDarkly.Sdk.Client
{
    public sealed class Configuration
    {
        private Configuration(string mobileKey, bool offline)
        {
            MobileKey = mobileKey;
            Offline = offline;
        }

        public string MobileKey { get; }

        public bool Offline { get; }

        public static ConfigurationBuilder Builder(string mobileKey) => new ConfigurationBuilder(mobileKey);

        public sealed class ConfigurationBuilder
        {
            private readonly string _mobileKey;
            private bool _offline;

            internal ConfigurationBuilder(string mobileKey)
            {
                _mobileKey = mobileKey;
            }

            public ConfigurationBuilder Offline(bool offline)
            {
                _offline = offline;
                return this;
            }

            public Configuration Build() => new Configuration(_mobileKey, _offline);
        }
    }

    public sealed class LdClient : ILdClient
    {
        private static readonly object _instanceLock = new object();

        private LdClient(Configuration configuration, Context context)
        {
            Configuration = configuration;
            Context = context;
        }

        /// <summary>The client made by the last Init, or null before any.</summary>
        public static LdClient Instance { get; private set; }

        public Configuration Configuration { get; }

        public Context Context { get; private set; }

        public static LdClient Init(string mobileKey, Context context, TimeSpan maxWaitTime) =>
            Init(Configuration.Builder(mobileKey).Build(), context, maxWaitTime);

        public static LdClient Init(Configuration configuration, Context context, TimeSpan maxWaitTime)
        {
            lock (_instanceLock)
            {
                Instance = new LdClient(configuration, context);
                return Instance;
            }
        }

        public bool Identify(Context context, TimeSpan maxWaitTime)
        {
            Context = context;
            return true;
        }

        public Task<bool> IdentifyAsync(Context context) => Task.FromResult(Identify(context, TimeSpan.Zero));

        public bool BoolVariation(string key, bool defaultValue = false)
        {
            var path = Environment.GetEnvironmentVariable("LAUNCHDARKLY_FLAGS_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return defaultValue;
            }

            var value = JObject.Parse(File.ReadAllText(path))[key];
            return value?.Type == JTokenType.Boolean ? (bool)value : defaultValue;
        }
    }
}

namespace LaunchDarkly.Sdk.Client.Interfaces
{
    public interface ILdClient
    {
        bool Identify(Context context, TimeSpan maxWaitTime);

        Task<bool> IdentifyAsync(Context context);

        bool BoolVariation(string key, bool defaultValue = false);
    }
}
