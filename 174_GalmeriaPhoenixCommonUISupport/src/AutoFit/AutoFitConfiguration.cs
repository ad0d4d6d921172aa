/*
 * Holds the ordered step names of an AutoFit flow and the runner that configures its view models.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class AutoFitConfiguration
    {
        public AutoFitConfiguration(string[] steps, ConfigurationRunner runner)
        {
            Steps = steps;
            Runner = runner;
        }
        public string[] Steps { get; }
        /// <summary>
        /// The last step is treated as the finish step. A null array gives null; an empty array
        /// makes Last throw.
        /// </summary>
        public string AutoFitFinishStepName => Steps?.Last();
        private ConfigurationRunner Runner { get; }
        /// <summary>
        /// View models must be registered before Run executes.
        /// </summary>
        public void SetupRunner(IEnumerable<IViewModelConfigurable> viewModels)
        {
            Runner.Register(viewModels);
            Runner.Run();
        }
    }
}
