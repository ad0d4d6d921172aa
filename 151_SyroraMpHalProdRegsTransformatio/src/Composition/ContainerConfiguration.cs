/*
 * Registers the object graph of the product-register transformation engine on a
 * Microsoft.Extensions.DependencyInjection service collection. The graph covers the engine, its
 * plan and function-provider factories, the internal register factory with its value-container and
 * definition services, and, in the full variant, the device-data serializers. Every registration
 * is transient and built by an explicit factory lambda, so each resolution constructs fresh
 * instances. The lambdas run only at resolution, so the order of the AddTransient calls matters
 * only for services registered several times, which are enumerated in registration order.
 * ITransformationModelProvider, IRuntimeModelProvider, IHiidTransformationEngine and the Uda
 * factories are resolved but not registered here, so the caller must add them to the same
 * collection.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentCore.Composition;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.ProdRegsFunctionProvider;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.ProdRegsWorkerProvider;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Composition;

/// <summary>
/// Its two methods choose between the full graph and one without the serialization services.
/// Calling both on one collection registers every service twice: single-service resolution then
/// takes the later registration, and enumerations such as IPropertyManager see duplicates.
/// </summary>
public sealed class ContainerConfiguration
{
    /// <summary>
    /// In this variant the loggers and IDeviceDataSerializer are required, so resolving the engine
    /// throws InvalidOperationException if any of them cannot be built.
    /// </summary>
    public void Configure(IServiceCollection serviceCollection)
    {
        // Because this is transient, the engine, DeviceDataSerializer and
        // DeviceSelectionSerializerResolver each receive their own HiidDataUpdater instead of a
        // shared one.
        serviceCollection.AddTransient<IHiidDataUpdater>(provider => new HiidDataUpdater(
                                           provider.GetRequiredService<ITransformationModelProvider>(),
                                           provider.GetRequiredService<global::Syrora.MpHal.LoggingInterface.ILogger<HiidDataUpdater>>()));

        // Resolving the engine pulls in the whole chain registered below: the internal register
        // factory, plan factory, serializer and updater. Any unresolvable dependency anywhere in
        // that chain surfaces here as an exception from GetRequiredService.
        serviceCollection.AddTransient<IProdRegsTransformationEngine>(provider => new ProdRegsTransformationEngine(
                                           provider.GetRequiredService<IInternalProdRegsFactory>(),
                                           provider.GetRequiredService<ITransformationPlanFactory>(),
                                           provider.GetRequiredService<IDeviceDataSerializer>(),
                                           provider.GetRequiredService<ITransformationModelProvider>(),
                                           provider.GetRequiredService<IHiidDataUpdater>(),
                                           provider.GetRequiredService <LoggingInterface.ILogger<ProdRegsTransformationEngine>> ()));

        serviceCollection.AddTransient<IFunctionProviderFactory>(provider =>
        {
            // GetServices returns every Lazier<IFunctionExecutorProvider> registration in
            // registration order, so the factory receives the .NET provider first and the Uda
            // provider second.
            var functionExecutorProviders = provider.GetServices<Lazier<IFunctionExecutorProvider>>().ToArray();
            // An empty result means no executor provider was registered at all, and throwing here
            // keeps a FunctionProviderFactory from being built with nothing to dispatch to.
            if (functionExecutorProviders == null || functionExecutorProviders.Length == 0)
            {
                throw new ArgumentException("Unable to resolve provider.GetServices<Lazier<IFunctionExecutorProvider>>() for FunctionProviderFactory");
            }

            return new FunctionProviderFactory(functionExecutorProviders);
        });

        // Each resolution gives the plan factory a fresh IFunctionProviderFactory, and with it
        // fresh Lazier wrappers.
        serviceCollection.AddTransient<ITransformationPlanFactory>(provider => new TransformationPlanFactory(
                                           provider.GetRequiredService<ITransformationModelProvider>(),
                                           provider.GetRequiredService<IFunctionProviderFactory>()));

        // No type argument is given, so the service type is inferred from the lambda's return
        // type, Lazier<IFunctionExecutorProvider>; this lets both executor providers share one
        // service type and be collected together by GetServices. The inner lambda captures
        // provider, so ITransformationModelProvider is resolved only when Lazier invokes it, not
        // when the wrapper is created.
        serviceCollection.AddTransient(provider => new Lazier<IFunctionExecutorProvider>(
                                           () => new DotNetFunctionExecutorProvider(
                                               provider.GetRequiredService<ITransformationModelProvider>())));
        
        // The logger provider is fetched with GetService, so it is null when no ILoggerProvider is
        // registered. The three Uda factories and the model provider are still required whenever
        // the inner lambda runs.
        serviceCollection.AddTransient(provider => new Lazier<IFunctionExecutorProvider>(
                                           () => new UdaWorkflowExecutorProvider(
                                               provider.GetRequiredService<IUdaWorkflowFactory>(),
                                               provider.GetRequiredService<IUdaFunctionExecutorFactory>(),
                                               provider.GetRequiredService<IUdaContextFactory>(),
                                               provider.GetRequiredService<ITransformationModelProvider>(),
                                               provider.GetService<LoggingInterface.ILoggerProvider>())));

        // Each resolution builds a new definition factory and value-container manager, which in
        // turn build their own parser, bit-size calculators and property managers.
        serviceCollection.AddTransient<IInternalProdRegsFactory>(provider => new InternalProdRegsFactory(
                                           provider.GetRequiredService<ITransformationModelProvider>(),
                                           provider.GetRequiredService<IRuntimeModelProvider>(),
                                           provider.GetRequiredService<IProdRegsDefinitionFactory>(),
                                           provider.GetRequiredService<IProdRegsValueContainerManager>()));

        serviceCollection.AddTransient<IParameterScopeFactory>(_ => new ParameterScopeFactory());

        // These are nine registrations under one interface: GetRequiredService<IPropertyManager>
        // would return only the last (VectorIntPropertyManager), while
        // IEnumerable<IPropertyManager> yields all nine in this order.
        serviceCollection.AddTransient<IPropertyManager>(_ => new BooleanPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new DoublePropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new IntPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new MatrixDoublePropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new MatrixIntPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new SpectrumPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new StringPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new VectorDoublePropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new VectorIntPropertyManager());

        // The manager receives the full IPropertyManager sequence, one fresh instance per type,
        // plus its own parameter scope factory.
        serviceCollection.AddTransient<IProdRegsValueContainerManager>(provider => new ProdRegsValueContainerManager(
                                                               provider.GetRequiredService<IParameterScopeFactory>(),
                                                               provider.GetRequiredService<IEnumerable<IPropertyManager>>()));

        serviceCollection.AddTransient<IBusinessBlobSerializer>(_ => new BusinessBlobSerializer());

        // The serializer combines the device-selection resolver, the register serializer, the blob
        // serializer and an updater. It is registered only in Configure, which is why
        // ConfigureWithoutSerialization treats it as optional.
        serviceCollection.AddTransient<IDeviceDataSerializer>(provider => new DeviceDataSerializer(
                                                          provider.GetRequiredService<IDeviceSelectionSerializerResolver>(),
                                                          provider.GetRequiredService<IProdRegsSerializer>(),
                                                          provider.GetRequiredService<IBusinessBlobSerializer>(),
                                                          provider.GetRequiredService<IHiidDataUpdater>()));

        serviceCollection.AddTransient<IDeviceSelectionSerializerResolver>(provider => new DeviceSelectionSerializerResolver(
                                                                       provider.GetRequiredService<IHiidTransformationEngine>(),
                                                                       provider.GetRequiredService<IHiidDataUpdater>()));

        // ProdRegsSerializer gets its own IInternalProdRegsFactory, separate from the one the
        // engine receives, because both are transient.
        serviceCollection.AddTransient<IProdRegsSerializer>(provider => new ProdRegsSerializer(
                                                    provider.GetRequiredService<IInternalProdRegsFactory>()));

        serviceCollection.AddTransient<IBitSizeCalculator>(_ => new BitSizeCalculator());

        // ProdRegsDefinitionFactory and the PropertyDefinitionFactory handed to it each get a
        // separate BitSizeCalculator instance.
        serviceCollection.AddTransient<IProdRegsDefinitionFactory>(provider => new ProdRegsDefinitionFactory(
                                                                       provider.GetRequiredService<IProdRegsDefinitionParser>(),
                                                                       provider.GetRequiredService<IPropertyDefinitionFactory>(),
                                                                       provider.GetRequiredService<IBitSizeCalculator>()));

        serviceCollection.AddTransient<IProdRegsDefinitionParser>(_=> new ProdRegsDefinitionParser());

        serviceCollection.AddTransient<IPropertyDefinitionFactory>(provider => new PropertyDefinitionFactory(
                                                                       provider.GetRequiredService<IBitSizeCalculator>()));
    }

    // This configuration does not include the serialization process.
    public void ConfigureWithoutSerialization(IServiceCollection serviceCollection)
    {
        // Unlike in Configure, the logger is resolved with GetService, so HiidDataUpdater receives
        // null when no logger is registered.
        serviceCollection.AddTransient<IHiidDataUpdater>(provider => new HiidDataUpdater(
                                           provider.GetRequiredService<ITransformationModelProvider>(),
                                           provider.GetService<global::Syrora.MpHal.LoggingInterface.ILogger<HiidDataUpdater>>()));

        // This method registers no IDeviceDataSerializer, IDeviceSelectionSerializerResolver,
        // IProdRegsSerializer or IBusinessBlobSerializer. GetService therefore returns null unless
        // the caller registered a serializer, and the engine is then built with a null serializer
        // and possibly a null logger.
        serviceCollection.AddTransient<IProdRegsTransformationEngine>(provider => new ProdRegsTransformationEngine(
                                           provider.GetRequiredService<IInternalProdRegsFactory>(),
                                           provider.GetRequiredService<ITransformationPlanFactory>(),
                                           provider.GetService<IDeviceDataSerializer>(), // optional dependency
                                           provider.GetRequiredService<ITransformationModelProvider>(),
                                           provider.GetRequiredService<IHiidDataUpdater>(),
                                           provider.GetService<LoggingInterface.ILogger<ProdRegsTransformationEngine>>()));

        // This applies the same guard as Configure: an empty set of executor providers throws
        // before FunctionProviderFactory is constructed.
        serviceCollection.AddTransient<IFunctionProviderFactory>(provider =>
        {
            var functionExecutorProviders = provider.GetServices<Lazier<IFunctionExecutorProvider>>().ToArray();
            if (functionExecutorProviders == null || functionExecutorProviders.Length == 0)
            {
                throw new ArgumentException("Unable to resolve provider.GetServices<Lazier<IFunctionExecutorProvider>>().ToArray() for FunctionProviderFactory");
            }

            return new FunctionProviderFactory(functionExecutorProviders);
        });

        serviceCollection.AddTransient<ITransformationPlanFactory>(provider => new TransformationPlanFactory(
                                           provider.GetRequiredService<ITransformationModelProvider>(),
                                           provider.GetRequiredService<IFunctionProviderFactory>()));

        // The same two executor providers are registered in the same order as in Configure, so
        // function dispatch is identical in both variants.
        serviceCollection.AddTransient(provider => new Lazier<IFunctionExecutorProvider>(
                                           () => new DotNetFunctionExecutorProvider(
                                               provider.GetRequiredService<ITransformationModelProvider>())));

        serviceCollection.AddTransient(provider => new Lazier<IFunctionExecutorProvider>(
                                           () => new UdaWorkflowExecutorProvider(
                                               provider.GetRequiredService<IUdaWorkflowFactory>(),
                                               provider.GetRequiredService<IUdaFunctionExecutorFactory>(),
                                               provider.GetRequiredService<IUdaContextFactory>(),
                                               provider.GetRequiredService<ITransformationModelProvider>(),
                                               provider.GetService<LoggingInterface.ILoggerProvider>())));

        // Register creation matches Configure, since only the serialization services and the
        // optional dependencies differ between the two methods.
        serviceCollection.AddTransient<IInternalProdRegsFactory>(provider => new InternalProdRegsFactory(
                                           provider.GetRequiredService<ITransformationModelProvider>(),
                                           provider.GetRequiredService<IRuntimeModelProvider>(),
                                           provider.GetRequiredService<IProdRegsDefinitionFactory>(),
                                           provider.GetRequiredService<IProdRegsValueContainerManager>()));

        serviceCollection.AddTransient<IParameterScopeFactory>(_ => new ParameterScopeFactory());

        // The same nine property managers in the same order, so value containers behave the same
        // with or without serialization.
        serviceCollection.AddTransient<IPropertyManager>(_ => new BooleanPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new DoublePropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new IntPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new MatrixDoublePropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new MatrixIntPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new SpectrumPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new StringPropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new VectorDoublePropertyManager());
        serviceCollection.AddTransient<IPropertyManager>(_ => new VectorIntPropertyManager());

        // This resolves all nine managers above as one enumeration, each a new instance per
        // manager.
        serviceCollection.AddTransient<IProdRegsValueContainerManager>(provider => new ProdRegsValueContainerManager(
                                                               provider.GetRequiredService<IParameterScopeFactory>(),
                                                               provider.GetRequiredService<IEnumerable<IPropertyManager>>()));

        // The calculator is required by both definition factories below, and each gets its own
        // instance.
        serviceCollection.AddTransient<IBitSizeCalculator>(_ => new BitSizeCalculator());

        serviceCollection.AddTransient<IProdRegsDefinitionFactory>(provider => new ProdRegsDefinitionFactory(
                                                                       provider.GetRequiredService<IProdRegsDefinitionParser>(),
                                                                       provider.GetRequiredService<IPropertyDefinitionFactory>(),
                                                                       provider.GetRequiredService<IBitSizeCalculator>()));

        serviceCollection.AddTransient<IProdRegsDefinitionParser>(_=> new ProdRegsDefinitionParser());

        // PropertyDefinitionFactory is resolved here both directly and inside
        // ProdRegsDefinitionFactory, so each path builds its own calculator.
        serviceCollection.AddTransient<IPropertyDefinitionFactory>(provider => new PropertyDefinitionFactory(
                                                                       provider.GetRequiredService<IBitSizeCalculator>()));
    }
}
