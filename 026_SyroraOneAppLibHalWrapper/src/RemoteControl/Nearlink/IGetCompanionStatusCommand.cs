/*
 * Declares the companion status command yielding an array of (Side, bool isPaired) tuples; the
 * element names exist only at compile time, so at run time this is a ValueTuple<Side, bool> array.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Nearlink;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;
using System.Reactive;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Nearlink;

public interface IGetCompanionStatusCommand : IHiCommand<Unit, (Side Side, bool isPaired)[]>
{
}
