/*
 * Declares an internal command contract with no members that fixes IHiCommand's type argument to
 * WfuCommandParameter, so commands of that parameter type can be handled through one type.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.Command;

/// <summary>
/// Being internal, it cannot be named outside this assembly.
/// </summary>
internal interface IWfuCommand : IHiCommand<WfuCommandParameter>
{
}
