using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Logging.Sensors;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.Logging.Composition
{
  /// <summary>
  /// Configuration of the IoC container.
  /// </summary>
  public sealed class ContainerConfiguration
  {
    /// <summary>
    /// Registers implementations for services needed by MpHal.Logging.
    /// </summary>
    /// <param name="serviceCollection">IoC service collection.</param>
    public void Configure(IServiceCollection serviceCollection)
    {
      serviceCollection.AddSingleton(typeof(ILogger<>), typeof(Logger<>));
      // The provider takes the sensor logging service, which itself asks for the logger factory,
      // so the factory must not depend on this provider while it is being built.
      serviceCollection.AddSingleton<ILoggerProvider>(provider => new LoggerProvider(provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(), provider.GetService<ISensorLogging>()));
      // GetService returns null when a service is missing, and the constructor then falls back to
      // its defaults.
      serviceCollection.AddSingleton<ISensorLogging>(provider => new SensorLogging(provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>(), provider.GetService<ISensorEnabling>()));
    }
  }
}
