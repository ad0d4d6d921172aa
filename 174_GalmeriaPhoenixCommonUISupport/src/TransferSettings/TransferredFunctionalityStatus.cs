/*
 * Whether a functionality can be transferred or not.
 */
namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
  public enum TransferredFunctionalityStatus
  {
    Transferrable,
    NonTrasferrable,
  }
}
