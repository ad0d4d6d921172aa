/*
 * Guards a single detection run: CreateStrategy lets its factory run at most once per token and
 * returns null to every later caller, because the flag set by compare-and-exchange is never reset.
 * Dispose only sets the Disposed flag and releases nothing, leaving the strategy untouched.
 */
using System;
using System.Threading;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager;

public class DetectionToken : IDisposable
{
    private IScanningStrategy? scanningStrategy;
    private int lockStrategy = 0;
    private bool disposed;
    private readonly ILogger? logger;

    public DetectionToken(ILoggerProvider? loggerProvider)
    {
        this.logger = loggerProvider?.GetLogger<DetectionToken>();
    }

    internal IScanningStrategy? CreateStrategy(Func<IScanningStrategy?> strategyFunc)
    {
        if (Interlocked.CompareExchange(ref lockStrategy, 1, 0) != 0)
        {
            return null;
        }

        scanningStrategy = strategyFunc();
        return scanningStrategy;
    }

    public bool Disposed => disposed;

    protected void Dispose(bool disposing)
    {
        if (!disposing || disposed)
        {
            return;
        }

        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
