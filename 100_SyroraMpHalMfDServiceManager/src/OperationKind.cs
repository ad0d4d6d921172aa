namespace Syrora.MpHal.MfDServiceManager;

/// <summary>
/// What an operation of a service operation package does: call a service operation, or
/// subscribe / unsubscribe an event.
/// </summary>
public enum OperationKind
{
  Service,
  SubscribeEvent,
  UnSubscribeEvent,
  Normal = Service,
  Subscribe = SubscribeEvent,
  Unsubscribe = UnSubscribeEvent
}
