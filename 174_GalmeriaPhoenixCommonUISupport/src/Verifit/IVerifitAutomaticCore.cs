/*
 * Declares the hooks an automatic Verifit run calls when gain adjustment or feedback limit
 * warnings arise, plus a settable action for stopping the measurement.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

/// <summary>
/// Verifit automatic core.
/// </summary>
public interface IVerifitAutomaticCore
{
    void OnGainAdjustmentWarningOccurred(AutoFitGainAdjustmentWarningOccurredEvent e, Severity severity = Severity.Warning);

    void OnFeedbackLimitWarning(FeedbackLimitWarningEvent e, Side side, Action? onFeedbackCallback = null);

    Action? StopMeasurement { get; set; }
}
