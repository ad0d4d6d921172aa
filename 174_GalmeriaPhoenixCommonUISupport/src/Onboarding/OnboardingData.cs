/*
 * Mutable settings for one onboarding: its id, its trigger, header and content text keys, a
 * callout id, an initial window id with its request data, and per-step request data.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support.Onboarding
{
  public class OnboardingData
  {
    public OnboardingId OnboardingId { get; set; }
    public string HeaderKey { get; set; }
    public string ContentKey { get; set; }
    public string CalloutId { get; set; }
    public string InitialWindowId { get; set; }
    public ICoachmarkRequestData InitialWindowData { get; set; }
    public IList<ICoachmarkRequestData> StepsData { get; set; }
    public OnboardingTrigger Trigger { get; set; }
  }
}
