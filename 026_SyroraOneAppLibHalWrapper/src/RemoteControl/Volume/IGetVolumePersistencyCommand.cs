/*
 * Declares the volume persistency get command as IHiCommand with Unit and HiData<bool?>.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;

/// <summary>
/// IGetNoiseSuppressionBoostCommand has exactly this shape, so only the distinct interface type
/// separates the two; null is a possible inner value.
/// </summary>
public interface IGetVolumePersistencyCommand : IHiCommand<Unit, HiData<bool?>>
{
}
