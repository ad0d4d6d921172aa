using System;
using System.Collections.Generic;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows;

/// <summary>
/// Factory for creating medium controllers for specified mediums.
/// </summary>
public class MediumControllerFactory : IReleasableMediumControllerFactory
{
    /// <summary>
    /// Lazy logger for <see cref="MediumControllerFactory"/>.
    /// </summary>
    private readonly Lazy<ILogger> logging;

    // ReSharper disable once InconsistentNaming
    private readonly Func<string, IExtendedMediumController> resolveMediumController;

    // ReSharper disable once InconsistentNaming
    private readonly Func<IEnumerable<string>> resolveMediumNames;

    /// <summary>
    /// Medium names
    /// </summary>
    // ReSharper disable once InconsistentNaming
    private IEnumerable<string> mediumNames;

    /// <summary>
    /// Synchronize access to collection of medium controllers.
    /// </summary>
    private readonly object mediumControllersLock = new();

    /// <summary>
    /// Collection of medium controllers.
    /// </summary>
    private readonly HashSet<IMediumController> mediumControllers = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="MediumControllerFactory"/> class.
    /// </summary>
    /// <param name="resolveMediumController">Resolve a medium controller for the specified medium name.</param>
    /// <param name="resolveMediumNames">Resolve the supported medium names.</param>
    /// <param name="logging">Lazy instance of the logger provider.</param>
    public MediumControllerFactory(
        // ReSharper disable once InconsistentNaming
        Func<string, IExtendedMediumController> resolveMediumController,
        // ReSharper disable once InconsistentNaming
        Func<IEnumerable<string>> resolveMediumNames,
        Lazy<ILoggerProvider> logging)
    {
        // The logger is built on first use, so the provider is not touched when nothing is logged.
        this.logging = new Lazy<ILogger>(() => logging.Value.GetLogger(typeof(MediumControllerFactory).ToString()));

        this.resolveMediumController = resolveMediumController;
        this.resolveMediumNames = resolveMediumNames;
    }

    /// <inheritdoc />
    public IMediumController Create(MediumConnection mediumConnection)
    {
        try
        {
            if (mediumConnection == null)
            {
                throw new ArgumentNullException(nameof(mediumConnection));
            }

            var mediumController = this.resolveMediumController(mediumConnection.MediumName);
            if (mediumController == null)
            {
                throw new InvalidOperationException($"Unable to create medium controller: {mediumConnection.MediumName}");
            }

            lock (this.mediumControllersLock)
            {
                // The set keeps one entry per instance, so one release removes it however often it
                // was added.
                this.mediumControllers.Add(mediumController);
            }

            return mediumController;
        }
        catch (Exception exception)
        {
            // Every failure, including the null argument thrown above, is logged and turned into a
            // null return, so callers must check for null. The null-conditional handles a null
            // connection here.
            this.logging?.Value.Error(FormattableString.Invariant($"Unable to create MediumController for {mediumConnection?.MediumName}."), exception, nameof(this.Create));
            return null;
        }
    }

    /// <summary>
    /// Release the instance of <see cref="IMediumController"/>
    /// </summary>
    /// <param name="mediumController">Medium controller to be released.</param>
    public Task ReleaseAsync(IMediumController mediumController)
    {
        return Task.Run(() =>
        {
            lock (this.mediumControllersLock)
            {
                if (this.mediumControllers.Contains(mediumController))
                {
                    this.mediumControllers.Remove(mediumController);
                }
                else
                {
                    // Releasing an untracked or null controller only logs a warning and never
                    // throws.
                    this.logging?.Value.Warn("Medium not present. Was it attempted to be removed more than once ?. ConnectionId: " + mediumController?.ConnectionId, nameof(this.ReleaseAsync));
                }
            }

            // Runs outside the lock so a slow Dispose does not block Create or other releases. The
            // controller is disposed even when it was not tracked.
            mediumController?.Dispose();
        });
    }

    /// <summary>
    /// Get supported medium names for this factory.
    /// </summary>
    /// <returns>Collection of medium names.</returns>
    public IEnumerable<string> GetMediums()
    {
        // Resolves the names once and caches them. A null result is not cached, so the resolver
        // runs again on the next call.
        return this.mediumNames ??= this.resolveMediumNames();
    }

    /// <summary>
    /// Dispose managed unmanaged resources owned by the <see cref="MediumControllerFactory"/>.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <inheritdoc cref="IDisposable" />
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // Dispose all IMediumControllers
        lock (this.mediumControllersLock)
        {
            // Disposing under the lock makes Create and ReleaseAsync wait until every tracked
            // controller is disposed.
            foreach (var mediumController in this.mediumControllers)
            {
                mediumController.Dispose();
            }

            this.mediumControllers.Clear();
        }
    }
}
