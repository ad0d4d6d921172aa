/*
 * Public subclass of the generated Android resource designer class, adding only an empty public
 * constructor.
 */
namespace Syrora.OneApp.Lib.UI.Core {
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
        public Resource() {
        }
    }
}
