/*
 * Lets a validation through only when it was triggered by a trimmer change. For any other kind of
 * change action it asks for no trimmers to be validated.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    using System.Collections.Generic;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    // using Galmeria.Phoenix.BusinessLogic.Gains;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class AllTrimmersToValidate : ITrimmersValidation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public AllTrimmersToValidate([Instance(IsOptional = true)] ILogging<AllTrimmersToValidate> logging = null)
        {
            Logging = logging;
        }

        public string Name => nameof(AllTrimmersToValidate);

        /// <summary>
        /// Returns all trimmers to validate when the change action is a trimmer action
        /// </summary>
        /// <param name="arguments">An instance of <see cref="TrimmerValidateArguments"/></param>
        /// <returns></returns>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // A safe cast, so a non-trimmer action yields null here instead of throwing.
            var trimmerAction = arguments.ChangeAction as TrimmerAction;

            if (trimmerAction == null)
            {
                // Returning an empty array tells the caller there is nothing to validate for this
                // action.
                return new TrimmerLocator[] { };
            }

            // The caller's own collection is handed back unchanged, not copied or filtered.
            return arguments.TrimmersToValidate;
        }
    }
}
