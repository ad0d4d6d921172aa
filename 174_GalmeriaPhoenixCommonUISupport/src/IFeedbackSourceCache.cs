/*
 * Looks up the feedback limit source for one session, one ear side and one program slot.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IFeedbackSourceCache
{
    FeedbackLimitSource GetSource(string sessionId, StrictSide side, ProgramSlot slot);
}
