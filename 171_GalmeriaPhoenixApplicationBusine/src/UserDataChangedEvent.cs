/*
 * Self-typed PhoenixEvent carrying a single OfficeUserId that identifies the user whose data
 * changed.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class UserDataChangedEvent : PhoenixEvent<UserDataChangedEvent>
  {
    public OfficeUserId UserId { get; set; }
  }
}
