/*
 * Enum with two members, Pairing (0) and FindMyHearingAids (1), valued by declaration order.
 */
namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;

public enum LocationRequestSource
{
  Pairing,
  FindMyHearingAids,
}
