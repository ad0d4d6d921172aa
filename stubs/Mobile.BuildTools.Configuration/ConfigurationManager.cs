// Stand-in for Mobile.BuildTools.Configuration (not served): app.config appSettings read at run time.
using System.Collections.Specialized;
using System.Reflection;
using System.Xml.Linq;

namespace Mobile.BuildTools.Configuration
{
    public interface IConfigurationManager
    {
        NameValueCollection AppSettings { get; }

        IReadOnlyDictionary<string, string> ConnectionStrings { get; }

        /// <summary>Applies the named environment's app.{name}.config on top of app.config.</summary>
        void Transform(string name);

        /// <summary>Back to the plain app.config.</summary>
        void Reset();
    }

    /// <summary>
    /// Reads the appSettings and connectionStrings of app.config (a file beside the app or an embedded
    /// resource ending in "app.config"), and of app.debug.config on top of it when in development.
    /// </summary>
    public sealed class ConfigurationManager : IConfigurationManager
    {
        private readonly Func<string, string> _readConfig;
        private readonly bool _isDevelopment;

        private ConfigurationManager(Func<string, string> readConfig, bool isDevelopment)
        {
            _readConfig = readConfig;
            _isDevelopment = isDevelopment;
            Reset();
        }

        public static IConfigurationManager Current { get; private set; }

        public NameValueCollection AppSettings { get; private set; } = new NameValueCollection();

        public IReadOnlyDictionary<string, string> ConnectionStrings => _connectionStrings;

        private Dictionary<string, string> _connectionStrings = new Dictionary<string, string>();

        public static void Init(bool isDevelopment = false, Assembly assembly = null)
        {
            assembly ??= Assembly.GetEntryAssembly();
            Current = new ConfigurationManager(name => ReadConfig(assembly, name), isDevelopment);
        }

        /// <summary>Uses the given config texts (file name -> XML) instead of the app's files.</summary>
        public static void Init(IReadOnlyDictionary<string, string> configFiles, bool isDevelopment = false) =>
            Current = new ConfigurationManager(name => configFiles.TryGetValue(name, out var text) ? text : null, isDevelopment);

        public void Reset()
        {
            AppSettings = new NameValueCollection();
            _connectionStrings = new Dictionary<string, string>();
            Apply(_readConfig("app.config"));
            if (_isDevelopment)
                Apply(_readConfig("app.debug.config"));
        }

        public void Transform(string name)
        {
            Reset();
            Apply(_readConfig($"app.{name.ToLowerInvariant()}.config"));
        }

        private void Apply(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            var root = XDocument.Parse(xml).Root;
            foreach (var add in root?.Element("appSettings")?.Elements("add") ?? Enumerable.Empty<XElement>())
                AppSettings[(string)add.Attribute("key")] = (string)add.Attribute("value");
            foreach (var add in root?.Element("connectionStrings")?.Elements("add") ?? Enumerable.Empty<XElement>())
                _connectionStrings[(string)add.Attribute("name")] = (string)add.Attribute("connectionString");
        }

        private static string ReadConfig(Assembly assembly, string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, fileName);
            if (File.Exists(path))
                return File.ReadAllText(path);
            var resource = assembly?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(fileName, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
                return null;
            using var reader = new StreamReader(assembly.GetManifestResourceStream(resource));
            return reader.ReadToEnd();
        }
    }
}
