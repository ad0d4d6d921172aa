/*
 * Turns both binaural broadband switches on together. This happens when the change action's value
 * is enable and the left and right registers in the legalize list both read disable; both are then
 * set to enable. Each register is located by its side. Lookup failures are logged and produce an
 * empty result; otherwise the queued trimmers are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Validates the Master switch program and compression if Left and Right is
    /// Disable than both Left and Right disable
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class BinauralValidation : ITrimmersValidation, ILoggable
    {
        public ILogging? Logging { get; private set; }

        public string Name => nameof(BinauralValidation);

        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // A direct cast outside the try, so a change action of another type throws and is not
            // caught here.
            var action = (TrimmerAction)arguments.ChangeAction;
            StringProdRegs leftSideProdReg;
            StringProdRegs rightSideProdReg;
            try
            {
                // SingleOrDefault throws InvalidOperationException when a side has more than one
                // entry; the catch below turns that into an empty result.
                var leftProdRegsLoc = arguments.ProdRegsToLegalize.SingleOrDefault(item => item.Side.HasValue && item.Side.Value.Equals(StrictSide.Left));
                var rightProdRegsLoc = arguments.ProdRegsToLegalize.SingleOrDefault(item => item.Side.HasValue && item.Side.Value.Equals(StrictSide.Right));

                leftSideProdReg = (StringProdRegs)ProdRegsUtil.Find(arguments.ProdRegs, leftProdRegsLoc);
                rightSideProdReg = (StringProdRegs)ProdRegsUtil.Find(arguments.ProdRegs, rightProdRegsLoc);
            }
            catch (Exception ex) when (ex is InvalidOperationException
                                        || ex is NullReferenceException)
            {
                this.Log().Error("Can't do binaural validation. Missing prod regs", ex);
                return Array.Empty<TrimmerLocator>();
            }

            // Example: action Enable with left Disable and right Disable, so both become Enable.
            // If either side already reads Enable, or the action is Disable, nothing is written.
            if (action.Value.Equals(LocalControlBinauralBroadbandOnOffValues.Enable)
               && leftSideProdReg.Value.Equals(LocalControlBinauralBroadbandOnOffValues.Disable)
               && rightSideProdReg.Value.Equals(LocalControlBinauralBroadbandOnOffValues.Disable))
            {
                leftSideProdReg.Value = action.Value;
                rightSideProdReg.Value = action.Value;
            }

            return arguments.TrimmersToValidate;
        }
    }
}
