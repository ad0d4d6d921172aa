/*
 * Serves core dump memory maps from the hardware abstraction model, selected either by a target
 * UID or by application type.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HardwareAbstractionBridge.Extensions;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ApplicationType = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.ApplicationType;

namespace Syrora.MpHal.HardwareAbstractionBridge.Providers;

internal class CoreDumpModelProvider(IQueryHardwareAbstractionModel configurationModel) : ICoreDumpModelProvider
{
    /// <summary>
    /// Throws at construction when no model is given, so the methods need no null check of their
    /// own.
    /// </summary>
    private readonly IQueryHardwareAbstractionModel configurationModel = configurationModel ?? throw new ArgumentNullException(nameof(configurationModel));

    public XElement GetCoreDumpMemoryMap(IReadOnlyDictionary<string, object> hiidProperties, int esPlatformTargetUid)
        => configurationModel.GetCoreDumpMemoryMap(hiidProperties, esPlatformTargetUid);

    /// <summary>
    /// The interface-side ApplicationType is cast by Converter to the MpConfig enum before the
    /// query, so the two enums must keep matching numeric values.
    /// </summary>
    public XElement GetCoreDumpMemoryMapByApplicationType(IReadOnlyDictionary<string, object> hiidProperties, ApplicationType applicationType)
        => configurationModel.GetCoreDumpMemoryMapByApplicationType(hiidProperties, Converter.ToApplicationType(applicationType));
}
