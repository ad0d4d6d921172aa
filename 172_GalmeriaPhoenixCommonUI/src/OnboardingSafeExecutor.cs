/*
 * Runs onboarding actions so that any exception is caught, logged by its message and reported to
 * usage logging as suspicious behaviour instead of reaching the caller.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI;

[Export(new [] { typeof(IOnboardingSafeExecutor) }, IsSingleton = true)]
public class OnboardingSafeExecutor : IOnboardingSafeExecutor, ILoggable
{
	private readonly Lazy<IApplicationUsageLogging> applicationUsageLogging;

	[ImportingConstructor]
	public OnboardingSafeExecutor(Lazy<IApplicationUsageLogging> applicationUsageLogging, [Instance(IsOptional = true)] Lazy<ILogging<OnboardingSafeExecutor>> logging = null)
	{
		this.applicationUsageLogging = applicationUsageLogging;
		// Logging stays null when no logger is supplied. Otherwise reading Value here creates the
		// logger at construction.
		Logging = logging?.Value;
	}

	public ILogging Logging { get; }

	public void Execute(Action action)
	{
		try
		{
			action();
		}
		catch (Exception exception)
		{
			this.Log().Error(exception.Message);
			// The usage-logging service is resolved lazily, on the first caught exception.
			applicationUsageLogging.Value.TrackSuspiciousException(SuspiciousApplicationBehaviourCategory.System, SuspiciousApplicationBehaviourUseCase.OnboardingFunctionTrace, exception);
		}
	}
}
