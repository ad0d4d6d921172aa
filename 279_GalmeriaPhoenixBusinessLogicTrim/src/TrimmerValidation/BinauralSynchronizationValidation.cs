/*
 * Keeps the left and right binaural volume control registers equal. When both sides are selected
 * and the two values differ, both are set to the change action's value. Missing registers or
 * failed lookups are logged and give an empty result. Otherwise the trimmers already queued for
 * validation are returned, whether or not anything was written.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class BinauralSynchronizationValidation : ITrimmersValidation, ILoggable
    {
        public ILogging? Logging { get; private set; }

        public string Name => nameof(BinauralSynchronizationValidation);

        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // A direct cast placed outside the try, so a change action of another type throws and
            // is not caught here.
            var action = (TrimmerAction)arguments.ChangeAction;

            if (arguments.InstrumentSelectionData.HasBoth())
            {
                try
                {
                    // Both lookups name the binaural volume control register of their side.
                    var binauralVolCtrlL = ProdRegsUtil.GetProdReg<StringProdRegs>(arguments.AccessibleProdRegs, nameof(LocalControl.BinauralVolumeControl), null, StrictSide.Left);
                    var binauralVolCtrlR = ProdRegsUtil.GetProdReg<StringProdRegs>(arguments.AccessibleProdRegs, nameof(LocalControl.BinauralVolumeControl), null, StrictSide.Right);

                    // A side without the register gives an empty result and leaves the other side
                    // untouched.
                    if (binauralVolCtrlL == null || binauralVolCtrlR == null)
                    {
                        this.Log().Error("Can't do binaural synchronization validation. Missing prod regs");
                        return Array.Empty<TrimmerLocator>();
                    }

                    // sync the binaural volume control
                    if (!binauralVolCtrlL.Value.Equals(binauralVolCtrlR.Value))
                    {
                        binauralVolCtrlL.Value = action.Value;
                        binauralVolCtrlR.Value = action.Value;
                    }

                    return arguments.TrimmersToValidate;
                }
                catch (Exception ex) when (ex is InvalidOperationException
                                            || ex is NullReferenceException)
                {
                    this.Log().Error("Can't do binaural synchronization validation. Missing prod regs", ex);
                    return Array.Empty<TrimmerLocator>();
                }
            }
            else
            {
                return Array.Empty<TrimmerLocator>();
            }
        }
    }
}
