/*
 * Declares the detect command, which takes no input (Unit) and yields one InstrumentsGroup rather
 * than a sequence.
 */
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.Medium.Events;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Medium;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;

public interface IDetectCommand : IHiCommand<System.Reactive.Unit, InstrumentsGroup>
{
}
