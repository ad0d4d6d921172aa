/*
 * Creates ConcreteAcousticalModelConfigurable instances on demand, each built with the same four
 * dependencies injected into this factory; every Create call returns a separate object that still
 * needs Initialize.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    [Export(typeof(ConcreteAcousticalModelConfigurableFactory), IsSingleton = false)]
    internal class ConcreteAcousticalModelConfigurableFactory
    {
        private readonly Func<ConcreteAcousticalModelConfigurable> factory;

        [ImportingConstructor]
        public ConcreteAcousticalModelConfigurableFactory(ITransferFunctionProviderFactory factory, AcousticalTransferFunctionHelper transferFunctionHelper, IVentHiCombinatorFactory ventHiCombinatorFactory, IAcousticalModelSerializer modelSerializer)
        {
            // The closure captures the injected dependencies, and since each construction sets the
            // model's static serializer, every Create also reassigns it to this factory's
            // serializer.
            this.factory = () => new ConcreteAcousticalModelConfigurable(factory, transferFunctionHelper, ventHiCombinatorFactory, modelSerializer);
        }

        public ConcreteAcousticalModelConfigurable Create()
        {
            return factory();
        }

    }
}
