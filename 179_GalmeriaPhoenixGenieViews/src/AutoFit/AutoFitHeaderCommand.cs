/*
 * Header command for an AutoFit step. Its label key is built from the step id, and its graphic key
 * is "Step" followed by the step number from the resolver.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    [ZENTATRAObsolete]
    public class AutoFitHeaderCommand : UICommand
    {
        private IAutoFitStepNumberResolver stepNumberResolver;
        private AutoFitStep stepId;

        public AutoFitHeaderCommand(Action execute, IAutoFitStepNumberResolver stepNumberResolver, AutoFitStep stepId, Func<bool> canExecute = null) : base(execute, canExecute)
        {
            this.stepNumberResolver = stepNumberResolver;
            this.stepId = stepId;
            this.LabelKey = $"String.AutoFit.Step{stepId}";
            // The step number is resolved only once, here, so the graphic key won't follow later
            // changes in the resolver's numbering.
            this.GraphicKey = "Step" + this.stepNumberResolver.GetStepNumber(this.stepId);
        }
    }
}
