using System;
using System.Collections.Generic;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.Bootstrapper.Composition;

/// <summary>
/// This class defines the service locator adapter for Prism using DryIoc container.
/// </summary>
public sealed class DryIocServiceLocator : IServiceLocator, IServiceProvider
{
  #region Private

  /// <summary>
  /// Every lookup forwards to this context. Once the context is disposed, resolution goes through a
  /// disposed container (see IsDisposed).
  /// </summary>
  private readonly IResolverContext resolver;

  #endregion

  #region Public

  /// <summary>
  /// Check if the underlying container is disposed.
  /// </summary>
  public bool IsDisposed => this.resolver.IsDisposed;

  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="DryIocServiceLocator" /> class.
  /// Create an adapter service locator for Prism using DryIoc container.
  /// </summary>
  public DryIocServiceLocator(IResolverContext resolver)
  {
    this.resolver = resolver;
  }

  #endregion

  /// <summary>
  /// Get instance.
  /// </summary>
  public object GetService(Type serviceType)
  {
    // GetService and GetInstance behave the same way. An unregistered type follows DryIoc's
    // default unresolved behavior, which throws rather than returning null as IServiceProvider
    // callers may expect.
    return this.resolver.Resolve(serviceType);
  }

  /// <summary>
  /// Get instance.
  /// </summary>
  public object GetInstance(Type serviceType)
  {
    return this.resolver.Resolve(serviceType);
  }

  /// <summary>
  /// Get instancce by key.
  /// </summary>
  public object GetInstance(Type serviceType, string key)
  {
    return this.resolver.Resolve(serviceType, key);
  }

  /// <summary>
  /// Get all instances.
  /// </summary>
  public IEnumerable<object> GetAllInstances(Type serviceType)
  {
    // ResolveMany returns every registration of the type, for example all three IRegionAdapter
    // instances.
    return this.resolver.ResolveMany(serviceType);
  }

  /// <summary>
  /// Get instance of generic type TService.
  /// </summary>
  public TService GetInstance<TService>()
  {
    return this.resolver.Resolve<TService>();
  }

  /// <summary>
  /// Get instance of generic type TService by key.
  /// </summary>
  public TService GetInstance<TService>(string key)
  {
    return this.resolver.Resolve<TService>(key);
  }

  /// <summary>
  /// Get all instance of generic type TService.
  /// </summary>
  public IEnumerable<TService> GetAllInstances<TService>()
  {
    // This resolves IEnumerable<TService> instead of calling ResolveMany. DryIoc treats the
    // enumerable as a collection of all registrations, and an empty sequence comes back when none
    // exist.
    return this.resolver.Resolve<IEnumerable<TService>>();
  }
}
