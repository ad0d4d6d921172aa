/*
 * Declares the streaming band gain set command as the one-argument IHiCommand over int[], with no
 * members of its own.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl;

/// <summary>
/// The int[] matches the streaming getter's result, so an array read there fits this argument type;
/// nothing in the type fixes the array length.
/// </summary>
public interface ISetStreamingBandGainsCommand : IHiCommand<int[]>
{
}
