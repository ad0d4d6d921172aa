/*
 * Fallback detection protocol for an unknown programming protocol version. Every call completes at
 * once with an empty or unchanged result and logs a message.
 */
using System;
using System.Threading.Tasks;

using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;


namespace Syrora.MpHal.Ninjago.Logical.Detection;

internal class UnknownDetectionProtocol : IDetectionProtocol
{
    /// <summary>
    /// The as cast yields null if the returned logger does not implement the generic interface, and
    /// then nothing in this class is logged.
    /// </summary>
    private readonly ILogger<UnknownDetectionProtocol>? logger = LoggerProvider.Instance?.GetLogger<UnknownDetectionProtocol>() as ILogger<UnknownDetectionProtocol>;

    public Task<DetectInformation> GetDetectInfoAsync(int detectInfo)
    {
        logger?.Warn(() => $"Warning: tried to use {nameof(GetDetectInfoAsync)} on {nameof(UnknownDetectionProtocol)}. {nameof(DetectInformation)} will be empty.");

        return Task.FromResult(new DetectInformation());
    }

    public Task<IHICommand?> ExecuteDetectHICommandAsync(IHICommand command)
    {
        logger?.Debug(() => $"Warning: tried to use {nameof(ExecuteDetectHICommandAsync)} on {nameof(UnknownDetectionProtocol)}.");

        // Hands the same command back instead of throwing, unlike AuroraDetectionProtocol.
        return Task.FromResult<IHICommand?>(command);
    }

    public Task<Version> GetDetectInfoServiceVersion()
    {
        logger?.Warn(() => $"Warning: tried to use {nameof(GetDetectInfoServiceVersion)} on {nameof(UnknownDetectionProtocol)}. Version will be empty.");

        return Task.FromResult(new Version());
    }
}
