using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Handles the SmartSpeaker module events of the instrument
    /// </summary>
    public interface ISmartSpeakerModuleUTLService
    {
        /// <summary>
        /// Subscribes this interface to the SmartSpeakerInfo-event
        /// </summary>
        /// <param name="mediumConnectionSession">Medium Connection Session with subscriptions added</param>
        /// <param name="side">The side that the event subscription applies to</param>
        /// <returns>An awaitable task</returns>
        Task SubscribeToEvent(MediumConnectionSession mediumConnectionSession, StrictSide side);

        /// <summary>
        /// Unsubscribes this interface from subscribed events
        /// </summary>
        /// <param name="mediumConnectionSession"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        Task UnsubscribeFromEvent(MediumConnectionSession mediumConnectionSession, StrictSide side);

        /// <summary>
        /// Schedule re-analysis of SmartSpeaker mfd services and events on next connect/session start.
        /// This is to workaround limitation in Hi framework where it is not possible to reset read cache in a session during connected state. 
        /// </summary>
        /// <param name="mediumConnectionSession"></param>
        /// <param name="sides"></param>
        void ScheduleSmartSpeakerInfoReanalyze(MediumConnectionSession mediumConnectionSession, StrictSide[] sides);
    }
}
