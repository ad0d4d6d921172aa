/*
 * Holds the optional progress observer and optional update packages that a firmware update command
 * is given.
 */
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.Command;

internal sealed record WfuCommandParameter( IObserver<UpdateState>?      UpdateProgressObserver,
                                            HalUpdatePackages? UpdatePackages );
