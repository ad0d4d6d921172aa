/*
 * Returns the instruction items for a given AutoFit step and the identifier for maximum SPL.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitInstructionProvider
    {
        IEnumerable<UIDataItem> GetInstructions(AutoFitStep autoFitStep);
        string GetMaxSPLId();
    }
}
