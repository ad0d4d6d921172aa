/*
 * Result types for consent-service calls. A result counts as an error when ErrorCode has a value.
 * The self-referencing generic base lets the static Error factory build and return the concrete
 * subclass.
 */
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService.Contracts;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService
{
    public abstract class ConsentServiceRequestResult<TResponse> where TResponse : ConsentServiceRequestResult<TResponse>, new()
    {
        public string? ErrorString { get; protected set; }
        public ConsentServiceErrorCode? ErrorCode { get; protected set; }

        /// <summary>
        /// The new() constraint lets this create a TResponse directly. The protected setters can be
        /// set here because the code runs inside the base class.
        /// </summary>
        public static TResponse Error(string errorString, ConsentServiceErrorCode errorCode)
        {
            var response = new TResponse
            {
                ErrorCode = errorCode, 
                ErrorString = errorString
            };

            return response;
        }

        /// <summary>
        /// Returns true only when no error code was set, as with the parameterless constructor or
        /// the region constructor.
        /// </summary>
        public bool Ok()
        {
            return !ErrorCode.HasValue;
        }
    }

    public sealed class RegionMatchRequestResult : ConsentServiceRequestResult<RegionMatchRequestResult>
    {
        public RegionMatchRequestResult()
        {
        }

        public RegionMatchRequestResult(EndUserRegion endUserRegion)
        {
            EndUserRegion = endUserRegion;
        }

        public EndUserRegion EndUserRegion { get; }
    }
}
