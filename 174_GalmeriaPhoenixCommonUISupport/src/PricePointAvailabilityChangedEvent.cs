/*
 * Event tying a package request result and an array of possible internal instrument models to one
 * fitting session id.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.DemoFlex;

    public class PricePointAvailabilityChangedEvent : PhoenixEvent<PricePointAvailabilityChangedEvent>
    {
        public string FittingSessionId { get; set; }

        public PackageRequestResult Result { get; set; }

        /// <summary>
        /// The array is handed over as set, so a subscriber sees later changes to it.
        /// </summary>
        public string[] PossibleInternalInstrumentsModels { get; set; }
    }
}
