/*
 * Holds two fixed service implementations for tests: an idle proxy that can be registered for any
 * interface, and a location service that reports every permission granted and every feature
 * enabled. The proxy is built on DispatchProxy, so every interface call, property getters
 * included, lands in one Invoke method. That method picks a neutral return value from the called
 * method's return type.
 */
using System.Reactive.Linq;

namespace OneApp.Modules.Tests;

/// <summary>
/// A service whose part cannot run here (Android platform, a module not composed in the test), present but idle: calls
/// complete with default values, its event streams never fire.
/// </summary>
internal class AbsentService : System.Reflection.DispatchProxy
{
    /// <summary>
    /// Looks up the generic DispatchProxy.Create&lt;TInterface, TProxy&gt;() by its two type
    /// parameters and no arguments, then invokes it by reflection because the interface type is
    /// known only at run time; serviceType must be an interface.
    /// </summary>
    public static object Create(Type serviceType) =>
        typeof(System.Reflection.DispatchProxy).GetMethod(nameof(Create), 2, Type.EmptyTypes)!
            .MakeGenericMethod(serviceType, typeof(AbsentService)).Invoke(null, null)!;

    protected override object? Invoke(System.Reflection.MethodInfo? targetMethod, object?[]? args)
    {
        var returnType = targetMethod!.ReturnType;
        if (returnType == typeof(void))
            return null;
        if (returnType == typeof(Task))
            return Task.CompletedTask;
        if (returnType == typeof(IDisposable))
            return System.Reactive.Disposables.Disposable.Empty;
        // Task<T> completes with default(T): a new instance for value types (Task<bool> yields
        // false, Task<int> yields 0) and null for reference types.
        if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var result = returnType.GetGenericArguments()[0];
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result)
                .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
        }

        // Observable streams never emit, fail or complete, so subscribers wait without ever being
        // called.
        if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(IObservable<>))
            return typeof(Observable).GetMethod(nameof(Observable.Never), Type.EmptyTypes)!
                .MakeGenericMethod(returnType.GetGenericArguments()[0]).Invoke(null, null);

        // Any other return type gets the same zero-like value for value types and null otherwise.
        return returnType.IsValueType ? Activator.CreateInstance(returnType) : null;
    }
}

/// <summary>The phone's location: permission granted, location on (030's is Android only).</summary>
internal sealed class PhoneLocation : Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo
{
    public IObservable<bool> PermissionGranted => Observable.Return(true);
    public bool LocationEnabled => true;
    public bool LocationServicesAvailable => true;
    public bool SupportsPreciseLocation => true;
    public bool SupportsLocationInUse => true;
    public bool PreciseLocationEnabled => true;
    public Task<bool> IsLocationPermissionGranted() => Task.FromResult(true);
    public Task<bool> RequestLocationPermission() => Task.FromResult(true);
}
