/*
 * Works out the feedback risk indication string for one side. It first checks the indicator
 * parameters, then finds the session's medium connection and the instrument's communication port,
 * asks the feedback path analyzer engine for indications for that port, and returns the entry for
 * the port. Each early exit returns NoRisk: blocked parameters, no connection, a stopped side, a
 * cancelled or aggregate failure, or a port missing from the engine's answer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

[Export(typeof(IFeedbackIndicatorMeasurement), IsSingleton = true)]
internal class FeedbackIndicatorMeasurement : IFeedbackIndicatorMeasurement
{
    private readonly ICommunicationState communicationState;
    private readonly IFeedbackPathAnalyzerEngine feedbackPathAnalyzerEngine;
    private readonly IMediumConnectionStorage mediumConnectionStorage;

    private ILogging? Logging { get; }

    [ImportingConstructor]
    public FeedbackIndicatorMeasurement(IFeedbackPathAnalyzerEngine feedbackPathAnalyzerEngine,
        IMediumConnectionStorage mediumConnectionStorage, ICommunicationState communicationState,
        [Instance(IsOptional = true)] ILogging<FeedbackIndicatorMeasurement>? logging = null)
    {
        this.communicationState = communicationState;
        this.feedbackPathAnalyzerEngine = feedbackPathAnalyzerEngine;
        this.mediumConnectionStorage = mediumConnectionStorage;
        Logging = logging;
    }

    private InstrumentConnectionState? GetConnectionState(string fittingSessionId, StrictSide strictSide)
    {
        if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection))
        {
            return null;
        }

        return mediumConnection.ConnectionState.Value(strictSide);
    }

    /// <summary>
    /// All four must hold for a measurement: gain limit off, no existing feedback measurement, not
    /// muted, and feedback shield on. Only the first condition that fails is logged.
    /// </summary>
    private bool CanExecuteMeasurement(StrictSide strictSide, IndicatorParameters indicatorParameters)
    {
        if (!indicatorParameters.GainLimitOff)
        {
            Logging?.Info($"{nameof(GetFeedbackIndication)}: Gain limit ON (predicted feedback limit) on side: {strictSide}. No feedback measurement executed");
            return false;
        }

        if (indicatorParameters.HasFeedbackMeasurement)
        {
            Logging?.Info($"{nameof(GetFeedbackIndication)}: feedback measurement available for side {strictSide}. No feedback measurement executed");
            return false;
        }

        if (indicatorParameters.IsMuted)
        {
            Logging?.Info($"{nameof(GetFeedbackIndication)}: HI is muted on side: {strictSide}. No feedback measurement executed");
            return false;
        }

        if (indicatorParameters.FeedbackShieldOn == false)
        {
            Logging?.Info($"{nameof(GetFeedbackIndication)}: Feedback shield is off on side: {strictSide}. No feedback measurement executed");
            return false;
        }

        return true;
    }

    public string GetFeedbackIndication(string fittingSessionId, StrictSide strictSide, IndicatorParameters indicatorParameters)
    {
        if (!CanExecuteMeasurement(strictSide, indicatorParameters))
        {
            return RiskIndications.NoRisk;
        }

        //get the medium connection id and communicationPort
        if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection))
        {
            Logging?.Info($"{nameof(GetFeedbackIndication)}: no medium connection found on side {strictSide}");
            return RiskIndications.NoRisk;
        }

        var hiConnectionId = mediumConnection.MediumConnectionId;

        // This repeats the medium connection lookup to get the side's instrument state, which
        // supplies the port.
        var instrumentConnectionState = GetConnectionState(fittingSessionId, strictSide);
        // The port is both the single port sent to the engine and the key looked up in its reply.
        var communicationPort = instrumentConnectionState!.CommunicationPort;

        Dictionary<string, string> feedbackRiskIndications;

        // Get a new BLIndication
        try
        {
            // The stop flag is checked right before the engine call, so a side stopped during the
            // delay returns NoRisk without querying the instrument.
            if (communicationState.IsStopped.Value(strictSide))
            {
                return RiskIndications.NoRisk;
            }

            feedbackRiskIndications =
                    feedbackPathAnalyzerEngine.GetFeedbackRiskIndication(hiConnectionId,
                        new[] { communicationPort });
        }
        catch (Exception e) when (e is TaskCanceledException or AggregateException)
        {
            Logging?.Fatal($"--> READING FAILED {strictSide} Exception: {e}");
            return RiskIndications.NoRisk;
        }
        // If the reply has no entry for the requested port the result is NoRisk; otherwise it is
        // the engine's string for that port.
        var result = !feedbackRiskIndications.ContainsKey(communicationPort) ? RiskIndications.NoRisk : feedbackRiskIndications[communicationPort];
        Logging?.Info($"Risk: {result} found for side: {strictSide}");

        return result;
    }
}
