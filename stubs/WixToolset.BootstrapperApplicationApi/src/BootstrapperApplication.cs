// Stand-in for WixToolset.BootstrapperApplicationApi: the managed bootstrapper application base class and its host entry point.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IBootstrapperApplication
    {
    }

    public abstract class BootstrapperApplication : IBootstrapperApplication
    {
        private readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();

        protected IEngine engine;

        /// <summary>
        /// Each event here is stored by its argument type and raised only through Raise; there are
        /// no protected virtual On methods for derived classes to override, as WiX's base class
        /// has.
        /// </summary>
        public event EventHandler<ShutdownEventArgs> Shutdown { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectBeginEventArgs> DetectBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectRelatedMsiPackageEventArgs> DetectRelatedMsiPackage { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectPackageBeginEventArgs> DetectPackageBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectCompleteEventArgs> DetectComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlanBeginEventArgs> PlanBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlanRelatedBundleEventArgs> PlanRelatedBundle { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlanPackageBeginEventArgs> PlanPackageBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlannedPackageEventArgs> PlannedPackage { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlanPackageCompleteEventArgs> PlanPackageComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlanCompleteEventArgs> PlanComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<ApplyBeginEventArgs> ApplyBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<ApplyCompleteEventArgs> ApplyComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheAcquireResolvingEventArgs> CacheAcquireResolving { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheAcquireProgressEventArgs> CacheAcquireProgress { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheContainerOrPayloadVerifyProgressEventArgs> CacheContainerOrPayloadVerifyProgress { add => Add(value); remove => Remove(value); }
        public event EventHandler<CachePayloadExtractProgressEventArgs> CachePayloadExtractProgress { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheVerifyProgressEventArgs> CacheVerifyProgress { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheVerifyCompleteEventArgs> CacheVerifyComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<CachePackageCompleteEventArgs> CachePackageComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheCompleteEventArgs> CacheComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecuteProgressEventArgs> ExecuteProgress { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecutePackageCompleteEventArgs> ExecutePackageComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<ProgressEventArgs> Progress { add => Add(value); remove => Remove(value); }

        protected virtual void OnCreate(CreateEventArgs args)
        {
            engine = args.Engine;
        }

        protected abstract void Run();

        internal void Create(CreateEventArgs args) => OnCreate(args);

        internal void RunApplication() => Run();

        /// <summary>
        /// Raises the event whose arguments are of type T; handlers run on the caller's thread.
        /// </summary>
        internal T Raise<T>(T args) where T : EventArgs
        {
            Delegate handler;
            lock (handlers)
            {
                handlers.TryGetValue(typeof(T), out handler);
            }

            ((EventHandler<T>)handler)?.Invoke(this, args);
            return args;
        }

        private void Add<T>(EventHandler<T> value)
        {
            lock (handlers)
            {
                handlers.TryGetValue(typeof(T), out var existing);
                handlers[typeof(T)] = Delegate.Combine(existing, value);
            }
        }

        private void Remove<T>(EventHandler<T> value)
        {
            lock (handlers)
            {
                handlers.TryGetValue(typeof(T), out var existing);
                handlers[typeof(T)] = Delegate.Remove(existing, value);
            }
        }
    }

    public static class ManagedBootstrapperApplication
    {
        /// <summary>
        /// Hosts the application as the engine does: reads the bootstrapper application data beside the
        /// application, parses the process command line, creates the application and runs it; the engine
        /// shuts down when Run returns.
        /// </summary>
        public static void Run(IBootstrapperApplication application)
        {
            // WiX's host connects the application to the bundle engine that launched it; this one
            // instead builds an engine in this process from the process's own command line
            // (skipping the first element, the executable path) and the data file beside the
            // application.
            var command = BootstrapperCommand.Parse(Environment.GetCommandLineArgs().Skip(1).ToArray());
            var engine = new Engine(new BootstrapperApplicationData(), command, PackageRegistry.ForMachine());
            Create((BootstrapperApplication)application, engine, command);
            ((BootstrapperApplication)application).RunApplication();
            engine.Shutdown();
        }

        /// <summary>
        /// Connects the application to an engine, as the engine does before it runs the application.
        /// </summary>
        public static void Create(BootstrapperApplication application, Engine engine, IBootstrapperCommand command)
        {
            // The engine lays the bootstrapper application data beside the application, where the
            // application reads it (BootstrapperApplicationData's default file).
            var laid = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, engine.Data.BADataFile.Name));
            if (!string.Equals(laid.FullName, engine.Data.BADataFile.FullName, StringComparison.Ordinal))
            {
                engine.Data.BADataFile.CopyTo(laid.FullName, true);
            }

            engine.Attach(application);
            application.Create(new CreateEventArgs(engine, command));
        }
    }
}
