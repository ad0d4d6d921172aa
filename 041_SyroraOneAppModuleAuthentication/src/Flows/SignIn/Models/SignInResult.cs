/*
 * Sign-in outcomes as records sharing one abstract base, so callers can pattern-match on the
 * result type.
 */
using Syrora.OneApp.Lib.User.Contracts.DataLocation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Models;

public abstract record SignInResult;

/// <summary>
/// Only the successful outcome carries data: the predicted country.
/// </summary>
public sealed record UserLoggedIn(CountryEntity PredictedCountry) : SignInResult;

public sealed record UserLogInFailed : SignInResult;

public sealed record ResetPasswordRequested : SignInResult;

public sealed record SomethingWentWrong : SignInResult;

public sealed record B2CServiceUnavailable : SignInResult;
