/*
 * Serves action-related XML (interface, bindings, helpers and workflow) selected by a
 * hiidProperties dictionary. Only the workflow lookup also needs an action name, and helpers come
 * back as an array.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IActionModelProvider
    {
        XElement GetActionInterface(IReadOnlyDictionary<string, object> hiidProperties);
        XElement GetActionBindings(IReadOnlyDictionary<string, object> hiidProperties);
        XElement[] GetActionHelpers(IReadOnlyDictionary<string, object> hiidProperties);
        XElement GetActionWorkflow(IReadOnlyDictionary<string, object> hiidProperties, string actionName);
    }
}
