using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
#if ANDROID
using Syrora.MpHal.Composition.Android;
#endif
using Microsoft.Extensions.DependencyInjection;

// ReSharper disable once CheckNamespace
namespace Syrora.OneApp.Lib.Hal.Wrapper;

/// <summary>
/// Registration of Android specific types required by Syrora.MpHal.
/// </summary>
public static class HalWrapperComposition
{
    /// <summary>
    /// Builds the MpHal service graph in a Microsoft.Extensions.DependencyInjection collection,
    /// then copies it into the DryIoc container so both sets of registrations resolve from one
    /// place.
    /// </summary>
    private static void ConfigurePlatforms(IContainer container)
    {
        var halServices = new ServiceCollection();
        // Android platform registrations go into the collection before the MpConfig ones, so where
        // both register the same service the container resolves whichever its Populate rules pick
        // from this order.
#if ANDROID
        new ContainerConfiguration().Configure(halServices);
        MpConfig.Composition.ContainerConfiguration.Configure(halServices, MpConfig.Core.DataAccessorType.Android);
#else
        // Elsewhere the host supplies the medium (IMediumService, IMediumDetection); the rest is the common composition.
        new Syrora.MpHal.Composition.Common.ContainerConfiguration().Configure(halServices);
        new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(halServices);
        MpConfig.Composition.ContainerConfiguration.Configure(halServices);
#endif
        // Populate needs the collection fully built; registrations added to halServices after this
        // line never reach the container.
        container.Populate(halServices);
    }
    
    /// <summary>
    /// Configure a container.
    /// </summary>
    /// <param name="registrator">The container to configure.</param>
    public static void Configure(IRegistrator registrator)
    {
        // The cast assumes the registrator is a full IContainer; passing any other IRegistrator
        // throws InvalidCastException here, before any module is registered.
        ConfigurePlatforms((IContainer)registrator);
        // Modules register after the platform services, so any module registration that reuses a
        // service type added by Populate is added later than the MpHal one.
        Command.Composition.Register(registrator);
        HearingInstrument.Composition.Register(registrator);
        Pairing.Composition.Register(registrator);
        Pcs.Composition.Register(registrator);
        RemoteAssistance.Composition.Register(registrator);
        RemoteControl.Composition.Register(registrator);
        Session.Composition.Register(registrator);
        Watchdog.Composition.Register(registrator);
        Wfu.Composition.Register(registrator);
        RegisterUtlServices(registrator);
    }

    /// <summary>
    /// Each line adds another implementation under the same UtlService service type, so all of them
    /// stay available together, including several versions of one service; resolving them as a
    /// collection yields every version.
    /// </summary>
    private static void RegisterUtlServices(IRegistrator registrator)
    {
        // Adding a new service version means one more line here; removing a line removes that
        // version from the resolved set.
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.AuracastServiceV1V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.BatteryServiceV1V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.BatteryServiceV2V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.DfuServiceV1V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.DfuServiceV1V1>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.EqualiserServiceV1V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.EqualiserServiceV1V1>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiStateServiceV1V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiStateServiceV1V1>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiStateServiceV2V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiStateServiceV2V2>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.ProgramControlServiceV2V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.SoundBoosterServiceV1V1>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.TinnitusServiceV1V1>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.TinnitusServiceV1V2>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.VolumeControlServiceV1V1>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.VolumeControlServiceV1V2>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV1V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V1>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.CoreDumpsServiceV1V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UserInterfaceConfigurationServiceV1V0>();
        registrator.Register<Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UtlService, Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.UserInterfaceConfigurationServiceV2V0>();
    }
}
