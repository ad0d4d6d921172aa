/*
 * Keeps a registered sequence of configurable view models and, on Run, tells each one's
 * configurator to configure, in sequence order.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System.Collections.Generic;

    public class ConfigurationRunner
    {
        private IEnumerable<IViewModelConfigurable> steps;

        public void Run()
        {
            // Calling Run before Register does nothing.
            if (this.steps == null)
            {
                return;
            }

            foreach (var step in this.steps)
            {
                // Null steps, and steps without a configurator, are skipped.
                step?.Configurator?.Configure();
            }
        }

        public void Register(IEnumerable<IViewModelConfigurable> viewModels)
        {
            // Replaces any earlier sequence; the reference is kept, so the sequence is enumerated
            // again on every Run.
            this.steps = viewModels;
        }
    }
}
