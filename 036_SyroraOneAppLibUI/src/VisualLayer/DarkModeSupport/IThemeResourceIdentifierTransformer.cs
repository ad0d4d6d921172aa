/*
 * Turns a resource identifier string into another resource identifier.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;

public interface IThemeResourceIdentifierTransformer
{
    string TransformResourceId(string resourceId);
}
