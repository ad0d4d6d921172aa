using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.Core.Common.Utility;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event corresponding to ReprescriptionSuggested
    /// </summary>
    public class ReprescriptionSuggestedEvent : PhoenixEvent<ReprescriptionSuggestedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the ReprescriptionCases for this event
        /// </summary>
        public BusinessLogic.ReprescriptionCases ReprescriptionCases { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether the event is fired by SendGoodbye() from NOAH or not.
        /// </summary>
        public bool OriginatesInNoah { get; set; }

        /// <summary>
        /// Gets a value indicating whether the act has been changed on NOAH or not.
        /// </summary>
        public bool IsActChangedInNoah
        {
            // Only true when the event came from NOAH and a represcription cause is ActHasChanged.
            get
            {
                // Events not raised through NOAH never report an act change, whatever the
                // represcription cases hold.
                if (this.OriginatesInNoah)
                {
                    // A null ReprescriptionCases or Represcriptions list yields null, and
                    // comparing with true turns that into false.
                    return this.ReprescriptionCases?.Represcriptions?.Any(x => x.Cause == BusinessLogic.ReprescriptionCause.ActHasChanged) == true;
                }
                return false;
            }
        }
    }
}
