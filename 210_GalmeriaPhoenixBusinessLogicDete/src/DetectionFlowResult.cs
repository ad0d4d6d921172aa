/*
 * Outcome of a detection run: either a result code with the detected complete instruments, or a
 * DetectionErrorException with result Error.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public class DetectionFlowResult
{
    /// <summary>
    /// Aliases reuse the first four values (FoundAll 0 to Error 3), so Success equals FoundAll;
    /// only TryAgainLater adds a new value, 4.
    /// </summary>
    public enum DetectionResult
    {
        FoundAll,
        FoundSome,
        FoundNone,
        Error,
        Success = FoundAll,
        SomeNotDetected = FoundSome,
        NoDetection = FoundNone,
        DetectionComplete = FoundAll,
        DetectionIncomplete = FoundSome,
        DetectionError = Error,
        TryAgainLater = 4
    }

    /// <summary>
    /// DetectedInstruments stays null on this path.
    /// </summary>
    public DetectionFlowResult(DetectionErrorException exception)
    {
        this.Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        this.Result = DetectionResult.Error;
    }

    /// <summary>
    /// Any result is accepted here, Error included, and Exception stays null.
    /// </summary>
    public DetectionFlowResult(DetectionResult result, PhoenixCompleteInstrument[] detectedInstruments)
    {
        this.Result = result;
        this.DetectedInstruments = detectedInstruments ?? throw new ArgumentNullException(nameof(detectedInstruments));
    }

    public DetectionResult Result { get; }

    public DetectionErrorException Exception { get; }

    public PhoenixCompleteInstrument[] DetectedInstruments { get; }
}
