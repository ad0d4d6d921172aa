/*
 * Bundles the variability, constants and HIPC query models with an optional tinnitus engine into
 * one singleton ITrimmerUtilities export, built by the container through the importing
 * constructor.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{

    [Export(typeof (ITrimmerUtilities), IsSingleton = true)]
    internal class TrimmerUtilities : ITrimmerUtilities
    {
        private readonly ITinnitusEngine tinnitusEngine;

        [ImportingConstructor]
        public TrimmerUtilities(
            IQueryVariabilityModel variabilityModel,
            IQueryConstantsModel constantsModel,
            IQueryHipcModel hipcModel,
            [Instance(IsOptional = true)] ITinnitusEngine tinnitusEngine = null)
        {
            this.VariabilityModel = variabilityModel;
            this.ConstantsModel = constantsModel;
            this.HipcModel = hipcModel;
            this.tinnitusEngine = tinnitusEngine;
        }

        public IQueryVariabilityModel VariabilityModel { get; }

        public IQueryConstantsModel ConstantsModel { get; }

        public IQueryHipcModel HipcModel { get;  }

        /// <summary>
        /// The tinnitus engine may be absent. Reading this property then throws
        /// InvalidOperationException instead of returning null, so code without tinnitus support
        /// must not read it.
        /// </summary>
        public ITinnitusEngine TinnitusEngine => this.tinnitusEngine ??
                                                throw new System.InvalidOperationException("Tinnitus supporting services were requested, but they were not provided!");

    }



}
