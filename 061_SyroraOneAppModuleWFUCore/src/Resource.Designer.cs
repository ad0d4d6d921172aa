#pragma warning disable 1591

namespace Syrora.OneApp.Module.WFU.Core {
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
        public Resource() {
        }
    }
}
namespace Syrora.OneApp.Module.WFU.Core
{
    public static class WfuNotificationId
    {
        public static readonly global::System.Guid WfuUpdateAvailableNotificationId  = global::System.Guid.Parse("24324F73-5EFB-43A3-A745-A8B6ABF1B3EA");
    }
}
#pragma warning restore 1591
