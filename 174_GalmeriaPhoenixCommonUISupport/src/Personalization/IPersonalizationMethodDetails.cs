/*
 * Exposes which personalization method a details object describes.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Personalization
{
  public interface IPersonalizationMethodDetails
  {
    PersonalizationMethods PersonalizationMethod { get; }
   
  }
}
