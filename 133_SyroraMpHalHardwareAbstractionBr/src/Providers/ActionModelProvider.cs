/*
 * Exposes the action part of the hardware abstraction model: bindings, helpers, interface and
 * per-action workflows. Each method forwards the HIID property dictionary, plus the action name
 * for workflows, unchanged to the query model and returns its XML as is. The constructor's null
 * check makes a missing model fail at construction rather than on the first call.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionBridge.Providers;

internal class ActionModelProvider(IQueryHardwareAbstractionModel configurationModel) : IActionModelProvider
{
    private readonly IQueryHardwareAbstractionModel configurationModel = configurationModel ?? throw new ArgumentNullException(nameof(configurationModel));

    public XElement GetActionBindings(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetActionsBindings(hiidProperties);

    public XElement[] GetActionHelpers(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetActionsHelpers(hiidProperties);

    public XElement GetActionInterface(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetActionsInterface(hiidProperties);

    public XElement GetActionWorkflow(IReadOnlyDictionary<string, object> hiidProperties, string actionName)
        => configurationModel.GetActionWorkflow(hiidProperties, actionName);
}
