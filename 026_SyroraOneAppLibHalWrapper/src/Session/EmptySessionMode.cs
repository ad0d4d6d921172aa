/*
 * A session mode record that adds no members of its own to SessionMode.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session;

internal sealed record EmptySessionMode : SessionMode;
