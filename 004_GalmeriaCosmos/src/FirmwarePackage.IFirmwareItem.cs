namespace Galmeria.Cosmos
{
   public partial class FirmwarePackage
   {
      /// <summary>
      /// An entry of a firmware description: an image, a settings file or a requirement.
      /// </summary>
      public interface IFirmwareItem
      {
      }
   }
}
