/*
 * Builds a disposable configuration service container for tests. Each instance creates a temporary
 * folder and points the data-path setting at it. It registers the package-server settings, runs
 * the composition's registrations, then swaps the named document decrypter for an AES test
 * decrypter before building the provider. Tests resolve services through Get, and Package builds
 * zip archives in the layout the updaters read. Dispose undoes the setup in order: first the
 * provider, then pooled SQLite connections, then the folder.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// The MpConfig composition over a configuration database in a temporary folder, with the package
/// server's address and reader secret as the host's PCS settings. The product's document key is
/// not shipped, so the store is written and read with a key made for the test run.
/// </summary>
internal sealed class ConfigurationStore : IDisposable
{
    public const string ReaderSecret = "reader-secret";

    public ConfigurationStore(Uri packageServer, string readerSecret = ReaderSecret)
    {
        Folder = Directory.CreateTempSubdirectory("mpconfig").FullName;
        var services = new ServiceCollection();
        services.AddSingleton<IServiceConfigurationProvider>(new Settings(Folder));
        services.AddSingleton<IPcsConfigurationProvider>(new PcsSettings(packageServer, readerSecret));
        // The composition must register first, because the decrypter descriptors removed below
        // exist only after this call.
        Syrora.MpConfig.Composition.ContainerConfiguration.Configure(services);

        // Swap the named document decrypter for the test one.
        var decrypters = services.Where(d => d.ServiceType == typeof(INamedClass<IDecrypter>)).ToArray();
        // Only registrations whose instance reports this name are dropped; other named decrypters
        // stay in place.
        foreach (var descriptor in decrypters.Where(d => ((INamedClass<IDecrypter>)d.ImplementationFactory(null)).Name == "MpConfig"))
        {
            services.Remove(descriptor);
        }
        services.AddSingleton<IDecrypter>(_ => new TestDecrypter(), "MpConfig");

        // The provider is built after the swap, so every service resolved from it gets the test
        // decrypter.
        Provider = services.BuildServiceProvider();
    }

    public string Folder { get; }

    public ServiceProvider Provider { get; }

    public T Get<T>() where T : class => Provider.GetRequiredService<T>();

    public T Get<T>(string name) where T : class => ServiceProviderExtensions.GetRequiredService<T>(Provider, name);

    /// <summary>
    /// A package archive as the package server ships it: index.xml naming the package and its
    /// documents, one entry per document.
    /// </summary>
    public static byte[] Package(string name, string version, params (string id, string version, XElement document)[] documents)
        => Package(name, null, version, documents);

    /// <summary>
    /// Each document appears in index.xml as a Document element whose text is its entry name. For
    /// example, ("HardwareValues", null, doc) gives Id="HardwareValues" with text
    /// HardwareValues.xml and no Version attribute, while an empty-string version still writes
    /// Version="". PackageCategory is written only when category is non-null.
    /// </summary>
    public static byte[] Package(string name, string category, string version, params (string id, string version, XElement document)[] documents)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            var index = new XElement("Index", new XAttribute("PackageName", name), new XAttribute("PackageVersion", version),
                category == null ? null : new XAttribute("PackageCategory", category),
                new XElement("ReferencedDocuments", documents.Select(d =>
                {
                    var element = new XElement("Document", d.id + ".xml", new XAttribute("Id", d.id));
                    if (d.version != null)
                    {
                        element.Add(new XAttribute("Version", d.version));
                    }
                    return element;
                })));
            Write(zip, "index.xml", index);
            foreach (var (id, _, document) in documents)
            {
                Write(zip, id + ".xml", document);
            }
        }
        // This runs after the archive is disposed, so the zip directory has been written;
        // MemoryStream.ToArray still returns the bytes after the archive has closed the stream.
        return stream.ToArray();
    }

    private static void Write(ZipArchive zip, string name, XElement document)
    {
        // The entry stream is disposed before the next CreateEntry, because create mode allows
        // only one open entry at a time.
        using var entry = zip.CreateEntry(name).Open();
        document.Save(entry);
    }

    public void Dispose()
    {
        Provider.Dispose();
        // Pooled SQLite connections can keep the database file open, which would make the folder
        // delete fail.
        SqliteConnectionsClear();
        // A leftover temporary folder is tolerated instead of failing the test.
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }

    private static void SqliteConnectionsClear() => Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();

    private sealed class Settings(string folder) : IServiceConfigurationProvider
    {
        /// <summary>
        /// Every key except the data path answers null.
        /// </summary>
        public string LookupValue(string key) => key == "ConfigurationDataPath" ? folder : null;
    }

    private sealed class PcsSettings(Uri baseUrl, string readerSecret) : IPcsConfigurationProvider
    {
        public Uri BaseUrl => baseUrl;
        public string ReaderSecret => readerSecret;
        public string ClientId => "DeviceLayer.Config.Tests";
        public string ClientVersion => "1.0";
        public string ConfigurationBranchTag => "main";
        public string ConfigurationUpdateLevel => null;
    }

    /// <summary>AES-CBC with the IV in front, as the product's decrypter lays documents out.</summary>
    private sealed class TestDecrypter : IDecrypter
    {
        /// <summary>
        /// The key is static, so every store in the process shares one key, made on first use.
        /// </summary>
        private static readonly byte[] Key = RandomNumberGenerator.GetBytes(32);

        public Stream Decrypt(Stream encrypted)
        {
            using var ms = new MemoryStream();
            encrypted.CopyTo(ms);
            return new MemoryStream(Decrypt(ms.ToArray()));
        }

        public byte[] Decrypt(byte[] encrypted)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            // The first 16 bytes are the IV and the rest is the ciphertext, which is the layout
            // Encrypt produces.
            return aes.DecryptCbc(encrypted.AsSpan(16), encrypted.AsSpan(0, 16));
        }

        public byte[] Encrypt(byte[] plain)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            return aes.IV.Concat(aes.EncryptCbc(plain, aes.IV)).ToArray();
        }
    }
}
