/*
 * For a trimmer name, gives a map from each value string to its position in the order.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal interface ITrimmerValueOrderService
    {
        IDictionary<string, int> GetTrimmerValuesOrder(string trimmerName);
    }
}
