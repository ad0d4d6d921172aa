/*
 * Answers runtime questions about a device identified by its HIID properties. These cover release
 * package support, compatibility information, runtime memory and command maps, and default
 * production settings. Every call forwards the dictionary unchanged to the query model. Only the
 * compatibility information is converted, through Converter, into the interface-side type.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HardwareAbstractionBridge.Extensions;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CompatibilityInformation = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.CompatibilityInformation;

namespace Syrora.MpHal.HardwareAbstractionBridge.Providers;

internal class RuntimeModelProvider(IQueryHardwareAbstractionModel configurationModel) : IRuntimeModelProvider
{
    private readonly IQueryHardwareAbstractionModel configurationModel = configurationModel ?? throw new ArgumentNullException(nameof(configurationModel));

    public bool IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.IsReleasePackageSupported(hiidProperties);

    /// <summary>
    /// A null result from the query model makes Converter throw NullReferenceException as soon as
    /// it reads the first field.
    /// </summary>
    public CompatibilityInformation GetCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties)
        => Converter.ToCompatibilityInformation(configurationModel.GetCompatibilityInformation(hiidProperties));

    public XElement GetRuntimeMemoryMap(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetRuntimeMemoryMap(hiidProperties);

    public XElement GetRuntimeCommandMap(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetRuntimeCommandMap(hiidProperties);

    public XElement GetDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties)
        => configurationModel.GetDefaultProductionSettings(hiidProperties);
}
