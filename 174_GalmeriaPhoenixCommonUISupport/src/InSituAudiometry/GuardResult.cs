/*
 * Three-valued outcome of a guard check; Unknown is the default zero value.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

public enum GuardResult
{
  Unknown,
  Success,
  Failed
}
