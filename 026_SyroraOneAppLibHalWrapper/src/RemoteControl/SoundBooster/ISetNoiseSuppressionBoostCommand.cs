/*
 * Declares the noise suppression boost set command as the one-argument IHiCommand over bool,
 * adding no members.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster;

/// <summary>
/// A plain bool holds only true or false, and the getter's bool? does not convert to it implicitly,
/// so a read value needs its null case handled first.
/// </summary>
public interface ISetNoiseSuppressionBoostCommand : IHiCommand<bool>
{
}
