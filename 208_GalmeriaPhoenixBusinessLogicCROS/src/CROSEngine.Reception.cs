using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.CROSEngine
{
    public partial class CROSEngine
    {
        /// <summary>
        /// Writes the side's CROS reception ("Cros" or "Off") and the source mixing of all its
        /// programs: with reception on, the stream (with the local microphone when the loss calls
        /// for it); with reception off, the microphone only. Returns the modified trimmers.
        /// </summary>
        private string[] SetCROSReceptionInternal(SessionData sessionData, StrictSide side, bool enable)
        {
            var trimmerParameter = new TrimmerParameter(sessionData);
            var actions = new Dictionary<TrimmerLocator, TrimmerAction>();
            this.AddTrimmerAction(trimmerParameter, actions,
                $"SystemPart=HearingInstrument\\Side={side}\\Unit=Technical\\Name=CrosReception",
                enable ? CrosEnableValue : CrosDisableValue);

            var mixing = enable
                ? (this.ShouldEnableMic(sessionData, side) ? MicAndStreamValue : StreamOnlyValue)
                : MicOnlyValue;
            var mixingLocators = this.trimmerEngine.Value.QueryTrimmerLocator(trimmerParameter,
                $"SystemPart=HearingInstrument\\Side={side}\\ProgramSlot=*\\Unit=Cros\\Name=CrosSourceMixing") ?? Array.Empty<TrimmerLocator>();
            foreach (var locator in mixingLocators.Where(locator => !actions.ContainsKey(locator)))
            {
                actions.Add(locator, new TrimmerAction { Locator = locator, Value = mixing });
            }

            if (!actions.Any())
            {
                return Array.Empty<string>();
            }

            var result = this.trimmerEngine.Value.Execute(trimmerParameter, actions.Values.ToArray());
            return result?.ModifiedTrimmers?.Select(locator => locator.ToString()).ToArray() ?? Array.Empty<string>();
        }
    }
}
