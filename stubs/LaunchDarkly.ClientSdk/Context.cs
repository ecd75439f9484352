// Stand-in for the LaunchDarkly client SDK's evaluation context (package not served here): a key with attributes.
using System.Collections.Generic;

namespace LaunchDarkly.Sdk
{
    public sealed class Context
    {
        internal Context(string key, bool anonymous, IReadOnlyDictionary<string, object> attributes)
        {
            Key = key;
            Anonymous = anonymous;
            Attributes = attributes;
        }

        public string Key { get; }

        public bool Anonymous { get; }

        public IReadOnlyDictionary<string, object> Attributes { get; }

        public static ContextBuilder Builder(string key) => new ContextBuilder(key);
    }

    public sealed class ContextBuilder
    {
        private readonly string _key;
        private readonly Dictionary<string, object> _attributes = new Dictionary<string, object>();
        private bool _anonymous;

        internal ContextBuilder(string key)
        {
            _key = key;
        }

        public ContextBuilder Anonymous(bool anonymous)
        {
            _anonymous = anonymous;
            return this;
        }

        public ContextBuilder Set(string name, string value) => SetValue(name, value);

        public ContextBuilder Set(string name, bool value) => SetValue(name, value);

        public ContextBuilder Set(string name, int value) => SetValue(name, value);

        public ContextBuilder Set(string name, long value) => SetValue(name, value);

        public Context Build() => new Context(_key, _anonymous, new Dictionary<string, object>(_attributes));

        private ContextBuilder SetValue(string name, object value)
        {
            // Any name, even key or anonymous, is stored here as a plain attribute, whereas the
            // SDK's builder treats such built-in names specially.
            _attributes[name] = value;
            return this;
        }
    }
}
