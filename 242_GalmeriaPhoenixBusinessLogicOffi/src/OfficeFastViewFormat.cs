/*
 * Numbers file formats. Unknown is zero, so default values read Unknown.
 */
namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeFastViewFormat
  {
    Unknown = 0,
    Pdf,
    Rtf,
    Jpg,
    Invalid = 4,
    Png = 5
  }
}
