namespace Syrora.OneApp.Module.Contracts.Wfu;

/// <param name="CompletionHandler">Invoke this when the user has successfully completed WFU.</param>
/// <param name="ShouldSkipRecoveryWarning">Skip the recovery warning that can arise if the affected hearing instrument gets gift or select data from the OneApp Framework.</param>
public record WfuParameter(
	CompletionHandler? CompletionHandler = null,
	bool ShouldSkipRecoveryWarning = false
);
