using System.Collections.Generic;
using System.Linq;
using System.Xaml;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The ambient-value service for markup extensions that the grid extensions evaluate in code: outside the XAML
    /// reader there are no enclosing objects, so there are no ambient values (resources then come from the
    /// element and the application).
    /// </summary>
    internal class GridExtensionsAmbientProvider : IAmbientProvider
    {
        public AmbientPropertyValue GetFirstAmbientValue(IEnumerable<XamlType> ceilingTypes, params XamlMember[] properties)
        {
            return null;
        }

        public object GetFirstAmbientValue(params XamlType[] types)
        {
            return null;
        }

        public IEnumerable<AmbientPropertyValue> GetAllAmbientValues(IEnumerable<XamlType> ceilingTypes, params XamlMember[] properties)
        {
            return Enumerable.Empty<AmbientPropertyValue>();
        }

        public IEnumerable<object> GetAllAmbientValues(params XamlType[] types)
        {
            return Enumerable.Empty<object>();
        }

        public IEnumerable<AmbientPropertyValue> GetAllAmbientValues(IEnumerable<XamlType> ceilingTypes, bool searchLiveStackOnly, IEnumerable<XamlType> types, params XamlMember[] properties)
        {
            return Enumerable.Empty<AmbientPropertyValue>();
        }
    }
}
