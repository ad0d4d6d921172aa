/*
 * Builds the program's Autofac container with all logic modules on a temporary root folder that
 * holds a core and a user folder, for tests to resolve services from. A host made without a root
 * creates its own folder and deletes it on Dispose. A host given another host's Root reuses its
 * files and leaves them in place, which is how the tests act out a restart. The repository is
 * registered through the program's own factory so that it reads and writes this host's folders.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Autofac;
using Syrora.SoundStudio.Communication;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Integration;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.SoundStatistics;

// Mono can crash when several test classes load assemblies at once: run the classes one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SoundStudio.Tests
{
    /// <summary>
    /// The program's container with all logic modules, on a core package and a user folder in a temporary directory.
    /// </summary>
    internal sealed class SoundStudioHost : IDisposable
    {
        /// <summary>
        /// True only when this host made Root itself, so only that host deletes the folder.
        /// </summary>
        private readonly bool ownsDirectories;

        static SoundStudioHost()
        {
            // WPF registers the pack: scheme the brand themes are named with; there is no WPF under Mono.
            if (!UriParser.IsKnownScheme("pack"))
            {
                // The known-scheme check is needed because UriParser.Register throws for a scheme
                // that is already registered. The -1 gives the scheme no default port.
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }

        public SoundStudioHost(string root = null, Action<ContainerBuilder> configure = null)
        {
            ownsDirectories = root == null;
            // A new GUID per host keeps two hosts from sharing a folder unless one is handed the
            // other's Root.
            Root = root ?? Path.Combine(Path.GetTempPath(), "soundstudio-tests-" + Guid.NewGuid().ToString("N"));
            CoreDir = Path.Combine(Root, "core");
            UserDir = Path.Combine(Root, "user");
            // An empty preset content package is written only when none exists, so a restarted
            // host finds and keeps the one its first host wrote.
            var contentFile = Path.Combine(CoreDir, "content", "content.dat");
            if (!File.Exists(contentFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(contentFile));
                using (var stream = File.Create(contentFile))
                {
                    new XmlSerializer(typeof(ContentPackageModel)).Serialize(stream, new ContentPackageModel { IsPreset = true });
                }
            }

            var builder = new ContainerBuilder();
            builder.RegisterModule<CoreModule>();
            builder.RegisterModule<LocalizationModule>();
            builder.RegisterModule<Syrora.SoundStudio.Data.DataModule>();
            builder.RegisterModule<PlayerModule>();
            builder.RegisterModule<SoundStatisticsModule>();
            builder.RegisterModule<LogicModule>();
            builder.RegisterModule<IntegrationModule>();
            builder.RegisterModule<CommunicationModule>();
            // Registered after the modules, so Autofac resolves this registration rather than any
            // the modules make for IUnifiedDataRepository. SingleInstance gives the whole
            // container one repository.
            builder.Register(c => CreateRepository(c.Resolve<ILifetimeScope>())).As<IUnifiedDataRepository>().SingleInstance();
            // configure runs after every other registration, so a test can add modules or replace
            // services, as StartScreensTests does for the dialog service.
            configure?.Invoke(builder);
            Container = builder.Build();
        }

        public string Root { get; }

        public string CoreDir { get; }

        public string UserDir { get; }

        public IContainer Container { get; }

        public T Resolve<T>() => Container.Resolve<T>();

        public void Dispose()
        {
            // The container is disposed first, so the components it owns are ended before their
            // folder is deleted.
            Container.Dispose();
            if (ownsDirectories)
            {
                try
                {
                    // A delete that fails with an IOException is ignored, so the test still passes
                    // and the folder stays in the temp path.
                    Directory.Delete(Root, true);
                }
                catch (IOException)
                {
                }
            }
        }

        private IUnifiedDataRepository CreateRepository(ILifetimeScope scope)
        {
            // The repository's own factory, with the folders of this host instead of the program's.
            var factoryType = typeof(IUnifiedDataRepository).Assembly.GetType("Syrora.SoundStudio.Data.Repositories.UnifiedDataRepository+Factory", true);
            var factory = (Delegate)scope.Resolve(factoryType);
            // GetType with true throws if the nested Factory type is not found. DynamicInvoke
            // passes CoreDir and UserDir as the factory's arguments, in that order.
            return (IUnifiedDataRepository)factory.DynamicInvoke(CoreDir, UserDir);
        }
    }
}
