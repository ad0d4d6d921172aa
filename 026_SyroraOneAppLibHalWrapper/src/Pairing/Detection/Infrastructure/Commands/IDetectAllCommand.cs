/*
 * Declares the detect-all command: it takes DetectAllCommandParameters and yields a sequence of
 * InstrumentsGroup.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;

/// <summary>
/// The result type matches IDirectDetectCommand; the two differ in parameter type and in
/// visibility, this one being public.
/// </summary>
public interface IDetectAllCommand : IHiCommand<DetectAllCommandParameters, IEnumerable<InstrumentsGroup>>
{
}
