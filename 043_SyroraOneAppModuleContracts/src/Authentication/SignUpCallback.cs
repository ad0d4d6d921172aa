/*
 * Immutable record carrying a single parameterless asynchronous delegate named OnClosing.
 */
namespace Syrora.OneApp.Module.Contracts.Authentication;

public sealed record SignUpCallback(Func<Task> OnClosing);
