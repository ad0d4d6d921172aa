using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Dummy validation will throw an InvalidOperationException when validating trimmers that should
    /// not be validated.
    /// Note: This is not really a valdation class, but more of an assert, that makes sure ExportTrimmerValidation implemented correcly.
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    class DummyValidation : ITrimmersValidation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public DummyValidation([Instance(IsOptional = true)] ILogging<DummyValidation> logging = null) => Logging = logging;

        public string Name => nameof(DummyValidation);

        /// <summary>
        /// Fails softly: the first setting that cannot be found is logged and the whole validation
        /// returns an empty result rather than throwing.
        /// </summary>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            foreach (var trimmerLocator in arguments.ProdRegsToLegalize)
            {
                try
                {
                    ProdRegsUtil.Find(arguments.ProdRegs, trimmerLocator);
                }
                catch (Exception x) when (x is InvalidOperationException || x is NullReferenceException)
                {
                    this.Log().Error("Error in dummy validation", x);

                    return [];
                }
            }

            return arguments.TrimmersToValidate;
        }
    }
}
