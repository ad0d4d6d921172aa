/*
 * Lists device modes with fixed numeric values; UNKNOWN is 255.
 */
namespace Galmeria.Cosmos
{
  public enum EMagdaDeviceMode
  {
    LOADER = 0,
    SERVICE = 2,
    APPLICATION = 1,
    UNKNOWN = 255,
  }
}
