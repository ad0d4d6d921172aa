/*
 * Groups four read-only query handles behind one interface: the constants, variability and HIPC
 * models plus the tinnitus engine.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    internal interface ITrimmerUtilities
    {
        public IQueryConstantsModel ConstantsModel { get; }

        public ITinnitusEngine TinnitusEngine { get; }

        public IQueryVariabilityModel VariabilityModel { get; }

        public IQueryHipcModel HipcModel { get; }
    }
}
