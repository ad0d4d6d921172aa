/*
 * Provides a print graph configuration factory that adds nothing to PrintGraphConfigurationFactory
 * and is exported with IsSingleton set to false. Callers use the nested Factory delegate to supply
 * the configuration id and program slot. The preference and graph selector services are supplied
 * through composition.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(IGraphConfigurationFactory), IsSingleton = false)]
    public class PrintGraphConfigurationFactoryGenie : PrintGraphConfigurationFactory
    {
        [ImportingConstructor]
        public PrintGraphConfigurationFactoryGenie(string configurationId
            , ProgramSlot programSlot
            , Lazy<IPreferenceManager> preferenceManager
            , Lazy<IGraphSelectorManager> graphSelectorManager)
            : base(configurationId, programSlot, preferenceManager, graphSelectorManager)
        {
        }

        /// <summary>
        /// The delegate's two parameters match the constructor's first two, in the same order.
        /// </summary>
        [ImportingFactory]
        public delegate PrintGraphConfigurationFactoryGenie Factory(string configurationId, ProgramSlot programSlot);
    }
}
