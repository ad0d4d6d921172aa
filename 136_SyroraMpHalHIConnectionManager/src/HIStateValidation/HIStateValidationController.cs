/*
 * Runs one state validation for a session and port. It wraps the caller's arguments with a fresh
 * result, asks the factory for the handler chain that matches the reconnect type, and awaits it.
 * An ArgumentException from any handler ends the chain early and becomes an unsuccessful result
 * carrying the exception message; other exception types leave the method. The same result object
 * is returned either way.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    public class HIStateValidationController : IHIStateValidationController
    {
        private readonly ILogger logger;
        private readonly IHIStateValidationHandlerFactory validationHandlerFactory;

        public HIStateValidationController(ILogger logger, IHIStateValidationHandlerFactory factory)
        {
            validationHandlerFactory = factory;
            this.logger = logger;
        }

        public async Task<ValidateHIStateResult> ValidateHIStateAsync(string sessionId, string port, ValidateHIStateArgs args)
        {
            var validationArgs = new HIStateValidationArgs
            {
                ValidateHIStateResult = new ValidateHIStateResult(),
                ValidateHIStateArgs = args,
                SessionId = sessionId,
                Port = port
            };
            try
            {
                // The factory picks the chain by reconnect type, so the set and order of checks
                // can differ from one reconnect type to another.
                var handler = this.validationHandlerFactory.Create(args.ReconnectType);
                await handler.HandleAsync(validationArgs).ConfigureAwait(false);
            }
            catch (ArgumentException ex)
            {
                // The logger may be null; the error is then only reflected in the returned result.
                this.logger?.Error(ex.Message, nameof(ValidateHIStateAsync));
                // Set here as well as in the handlers so that any ArgumentException, including one
                // not raised by a handler's own check, yields Success false.
                validationArgs.ValidateHIStateResult.Success = false;
                validationArgs.ValidateHIStateResult.ErrorMessage = ex.Message;
            }
            return validationArgs.ValidateHIStateResult;
        }
    }
}
