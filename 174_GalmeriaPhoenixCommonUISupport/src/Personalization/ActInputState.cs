/*
 * Validation outcomes for an entered ACT score; Valid means accepted.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Personalization
{
  public enum ActInputState
  {
    Valid,
    WrongFormat,
    TooManyDecimals,
    OutOfRange,
    EmptyScore,
  }
}
