/*
 * Backs the open-source licenses screen. On each navigation to the screen, it opens an embedded
 * JSON resource from this assembly and deserializes it as a stream of packages on the task pool.
 * Each package is then added to OpenSourcePackages on the main thread. Back navigation is
 * delegated to the about-the-app flow, and the app's display name comes from configuration.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows.Input;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.AboutTheApp.Core.AppInfo;
using ReactiveUI;

namespace Syrora.OneApp.Module.AboutTheApp.Core.OpenSource;

public sealed class OpenSourceSoftwareViewModel : ReactiveObject, INavigationAware, IContainBackButton
{
    /// <summary>
    /// Items are only ever added to this collection, on the main thread; nothing in this class
    /// removes them.
    /// </summary>
    public ObservableCollection<OpenSourcePackage> OpenSourcePackages { get; } = [];

    /// <summary>
    /// The manifest resource name must match exactly, otherwise GetManifestResourceStream returns
    /// null.
    /// </summary>
    private const string OpenSourceFileResourceName = "OpenSourceSoftwareData.json";

    private readonly IAppLogger<OpenSourceSoftwareViewModel> _appLogger;

    public OpenSourceSoftwareViewModel(
        IAppLogger<OpenSourceSoftwareViewModel> appLogger,
        IAboutTheAppFlow aboutTheAppFlow,
        IAppConfiguration appConfiguration)
    {
        _appLogger = appLogger;
        AppName = appConfiguration.ApplicationDisplayName;
        GoBackCommand = ReactiveCommand.Create(aboutTheAppFlow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
    public string AppName { get; }

    public void OnNavigatedTo()
    {
        LoadOpenSourcePackages();
    }

    private void LoadOpenSourcePackages()
    {
        // The catch covers failures while the load is being set up, such as opening the resource.
        // Deserialization runs later on the task pool, outside this block.
        try
        {
            _appLogger.LogOperationStarted("Loading OpenSource data", nameof(LoadOpenSourcePackages));
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(OpenSourceFileResourceName);

            // The stream is read on the task pool, and each deserialized package is passed to the
            // main thread before it is added. The completion callback disposes the stream once the
            // sequence ends.
            Observable.Return(stream)
                      .ObserveOn(RxApp.TaskpoolScheduler)
                      .WithValue()
                      .SelectMany(s => JsonSerializer.DeserializeAsyncEnumerable<OpenSourcePackage>(s).ToObservable())
                      .WithValue()
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(package => OpenSourcePackages.Add(package), () => stream?.Dispose());
        }
        catch (Exception e)
        {
            _appLogger.LogOperationFailed(e.Message, nameof(LoadOpenSourcePackages));
        }
    }
}
