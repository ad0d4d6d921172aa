using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;

/// <param name="requestSource">Specifies why is the location request for, this will be used to display specific information about the location request</param>
/// <param name="onLocationGiven">Will be called if location is given</param>
/// <param name="onSkipped">Will be called if allowed to skip</param>
/// <param name="onBackRequested">Will be called if back event is invoked by user or platform (for example androids' back key)</param>
public class RequestLocationParameter(
	LocationRequestSource requestSource,
	Func<Task> onLocationGiven,
	Func<Task>? onSkipped = null,
	Func<Task>? onBackRequested = null,
	Func<Task>? onRedirected = null
)
{
	/// <summary>
	/// One shared no-op delegate stands in for every omitted optional callback, so these three
	/// properties are never null and can be awaited directly.
	/// </summary>
	private static readonly Func<Task> _emptyTask = () => Task.CompletedTask;
	public LocationRequestSource RequestSource { get; } = requestSource;
	/// <summary>
	/// OnLocationGiven gets no fallback and is stored as passed.
	/// </summary>
	public Func<Task> OnLocationGiven { get; } = onLocationGiven;
	public Func<Task> OnSkipRequested { get; } = onSkipped ?? _emptyTask;
	public Func<Task> OnBackRequested { get; } = onBackRequested ?? _emptyTask;
	public Func<Task> OnRedirected { get; } = onRedirected ?? _emptyTask;
}
