#pragma warning disable 1591

namespace Syrora.OneApp.Module.HearingFitness.Core
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
        public Resource()
        {
        }
    }
}
