/*
 * Adds and removes represcription subscriptions, asks whether closing may go ahead given unknown
 * and known pending represcriptions, and tries to clear a single cause.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IReprescriptionModule
{
    void Subscribe(Subscription subscription);

    void Unsubscribe(Subscriber subscriber);

    bool ConfirmClosing(bool handleUnknownPendingReprescriptions, bool handleKnownPendingReprescriptions);

    bool TryClearReprescriptionCause(ReprescriptionCause causeToRemove);
}
