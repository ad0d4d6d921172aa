/*
 * Empty subclass exposing Android generated resource IDs under this namespace.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
