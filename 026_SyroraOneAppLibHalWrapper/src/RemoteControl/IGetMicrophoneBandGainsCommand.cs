/*
 * Declares the microphone band gain get command as IHiCommand<Unit, int[]>, with no members.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Microphone;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl;

/// <summary>
/// IGetStreamingBandGainsCommand has exactly this shape, so only the separate interface type keeps
/// the two commands apart. The int[] result also matches what ISetMicrophoneBandGainsCommand takes.
/// </summary>
public interface IGetMicrophoneBandGainsCommand : IHiCommand<Unit, int[]>
{
}
