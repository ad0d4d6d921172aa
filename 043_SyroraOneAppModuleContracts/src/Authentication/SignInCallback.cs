using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Contracts.Authentication;

/// <summary>
/// Pass this to the <see cref="SignInView"/>
/// </summary>
/// <param name="OnClosing">
/// Called just before the sign in view is closing.
/// It is guaranteed to be called regardless of the sign in outcome.
/// </param>
public sealed record SignInCallback(Func<Task> OnClosing);
