/*
 * Declares the core dump fetch command, taking the id command's dictionary type first and yielding
 * IEnumerable<RawCoreDumpsData>, without the HiData wrapper most get commands here use.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.CoreDumps;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps;
using System.Collections.Concurrent;
using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps.Command;

public interface IGetCoreDumpsCommand : IHiCommand<IDictionary<string, IEnumerable<int>>, IEnumerable<RawCoreDumpsData>>
{
}
