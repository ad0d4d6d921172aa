/*
 * Declares the streaming quality get command as IHiCommand with Unit and
 * HiData<StreamingQuality?>.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Quality;

/// <summary>
/// The question mark inside HiData lets the quality itself be null even when the HiData wrapper is
/// present, so callers have to handle both layers.
/// </summary>
public interface IGetStreamingQualityCommand : IHiCommand<Unit, HiData<StreamingQuality?>>
{
}
