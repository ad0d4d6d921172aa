/*
 * Declares the counters dump command as IHiCommand with Unit and IEnumerable<RawCountersDump>,
 * with the sequence returned bare rather than inside HiData.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters;
using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command;

public interface IGetCountersDumpCommand : IHiCommand<Unit, IEnumerable<RawCountersDump>>
{
}
