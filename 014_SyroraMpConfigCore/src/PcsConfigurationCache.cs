/*
 * Wraps another configuration provider and returns each of its values unchanged, while keeping a
 * per-property snapshot that decides when to log. A property read with no snapshot yet, or whose
 * value differs from the snapshot, triggers a fresh read of all six settings under a lock. That
 * read writes one log line and replaces every snapshot entry. The reader secret is read and stored
 * in the snapshot but left out of the log line.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
namespace Syrora.MpConfig.Core;
/// <summary>
/// A decorator class that logs the PCS configuration settings whenever they are first used or have changed.
/// </summary>
public class PcsConfigurationCache : IPcsConfigurationProvider
{
    private readonly ILoggerFactory loggerFactory;
    private readonly IPcsConfigurationProvider pcsConfigurationProvider;
    private ILogger logger;
    private ILogger Logger
    {
        get
        {
            // Falls back to the shared NullLogger instance when no factory was given.
            return logger ??= loggerFactory?.CreateLogger<PcsConfigurationCache>() ?? NullLogger<PcsConfigurationCache>.Instance;
        }
    }
    private readonly object lockObject = new();
    /// <summary>
    /// Holds the last logged value of each property, keyed by the property name.
    /// </summary>
    private readonly Dictionary<string, object> cache = new();

    public PcsConfigurationCache(IPcsConfigurationProvider pcsConfigurationProvider, ILoggerFactory loggerFactory)
    {
        this.loggerFactory = loggerFactory;
        this.pcsConfigurationProvider = pcsConfigurationProvider;
    }

    /// <summary>
    /// Each getter reads the wrapped provider on every access, so values are passed through and
    /// never served from the dictionary.
    /// </summary>
    public Uri BaseUrl => Check("BaseUrl", pcsConfigurationProvider.BaseUrl);
    public string ReaderSecret => Check("ReaderSecret", pcsConfigurationProvider.ReaderSecret);
    public string ClientId => Check("ClientId", pcsConfigurationProvider.ClientId);
    public string ClientVersion => Check("ClientVersion", pcsConfigurationProvider.ClientVersion);
    public string ConfigurationBranchTag => Check("ConfigurationBranchTag", pcsConfigurationProvider.ConfigurationBranchTag);
    public string ConfigurationUpdateLevel => Check("ConfigurationUpdateLevel", pcsConfigurationProvider.ConfigurationUpdateLevel);
    public static string PcsConfigurationSchemaVersion => PcsArtifactProvider.PcsConfigurationSchemaVersion;

    private T Check<T>(string property, T current)
    {
        // object.Equals treats two nulls as equal. For example, ClientVersion read as "1.0" and
        // later as "1.1" logs again, while a repeated "1.0" does not.
        if (cache.TryGetValue(property, out var previous) == false || Equals((T)previous, current) == false)
        {
            LogConfigurationOnce();
        }
        return current;
    }

    private void LogConfigurationOnce()
    {
        lock (lockObject)
        {
            // All six values are read afresh inside the lock, so the log line and the snapshot
            // come from the same set of reads.
            var baseUrl = pcsConfigurationProvider.BaseUrl;
            var readerSecret = pcsConfigurationProvider.ReaderSecret;
            var clientId = pcsConfigurationProvider.ClientId;
            var branch = pcsConfigurationProvider.ConfigurationBranchTag;
            var clientVersion = pcsConfigurationProvider.ClientVersion;
            var updateLevel = pcsConfigurationProvider.ConfigurationUpdateLevel;

            this.Logger.LogInformation($"PCS> Using PCS configuration: {clientId}({clientVersion}), Schema:{PcsConfigurationSchemaVersion}, Branch:{branch}, UpdateLevel:{updateLevel}, BaseUrl:{baseUrl}");

            // After this, reads that return these same values stop producing log lines until one
            // of them changes.
            cache["BaseUrl"] = baseUrl;
            cache["ReaderSecret"] = readerSecret;
            cache["ClientId"] = clientId;
            cache["ClientVersion"] = clientVersion;
            cache["ConfigurationBranchTag"] = branch;
            cache["ConfigurationUpdateLevel"] = updateLevel;
        }
    }
}
