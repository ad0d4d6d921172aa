using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    /// <summary>
    /// Acoustics temporary session close event
    /// </summary>
    public class AcousticsTemporarySessionCloseSuggestedEvent : PhoenixEvent<AcousticsTemporarySessionCloseSuggestedEvent>
    {
        /// <summary>
        /// Emitting session owner
        /// </summary>
        public TemporarySessionOwner SessionOwner { get; set; }
    }
}
