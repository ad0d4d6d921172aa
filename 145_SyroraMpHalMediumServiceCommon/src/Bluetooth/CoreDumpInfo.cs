/*
 * Holds the latest core dump id and how many dumps are available.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
  public class CoreDumpInfo
  {
    public int LatestCoreDumpId { get; set; }
    public int AvailableCoreDumps { get; set; }
  }
}
