/*
 * Pairs a hearing instrument with the validation result for it.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

public sealed record ReconnectionResult(IHearingInstrument Instrument, ValidationResult ValidationResult);
