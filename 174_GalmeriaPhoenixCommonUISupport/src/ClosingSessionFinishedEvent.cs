/*
 * Publishes the finished session closing with its result, then also forwards it as a string on the
 * shared system event.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;

    public class ClosingSessionFinishedEvent: PhoenixEvent<ClosingSessionFinishedEvent>
    {
        public ClosingSessionFinishedResult Result { get; set; }

        public override void Publish(ClosingSessionFinishedEvent payload)
        {
            base.Publish(payload);

            // The system event goes out only when the shared aggregator is set; without one, only
            // the base publish runs.
            if (PhoenixSystemEvent.EventAggregator != null)
            {
                // The string is the class name, a dot, then the result's text.
                PhoenixSystemEvent.EventAggregator.GetEvent<PhoenixSystemEvent>().Publish($"{nameof(ClosingSessionFinishedEvent)}.{payload.Result}");
            }
        }

    }
}
