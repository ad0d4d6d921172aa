/*
 * Indexes service declarations by name and resolves paths of the form "service.name" to operation
 * or event declarations. The part before the dot picks the service, and the full path is then the
 * key in that service's Operations or Events, so those declarations must be named with the full
 * path. Find methods throw on any miss; Has methods return false.
 */
namespace Syrora.MpHal.MfDServiceManager.ServiceDeclarations;

public class MfDServiceCatalog : IMfDServiceCatalog
{
  private readonly Dictionary<string, IMfDServiceDeclaration> serviceCatalog;

  public MfDServiceCatalog(IEnumerable<IMfDServiceDeclaration> services)
  {
    ArgumentNullException.ThrowIfNull(services, nameof(services));

    // Two services with the same name make ToDictionary throw ArgumentException.
    this.serviceCatalog = services.ToDictionary(
      service => service.Name,
      service => service);
  }

  public IEnumerable<IMfDServiceDeclaration> Services => this.serviceCatalog.Values;

  public IMfDServiceDeclaration FindService(string name)
  {
    ArgumentNullException.ThrowIfNull(name);

    if (this.HasService(name))
    {
      return this.serviceCatalog[name];
    }

    throw new InvalidOperationException($"The service [{name}] could not be found");
  }

  /// <summary>
  /// "detect_info.get_hiid" selects service "detect_info" and then looks up "detect_info.get_hiid"
  /// in its events; a path without exactly one dot throws ArgumentException from GetServiceName.
  /// </summary>
  public IMfDEventDeclaration FindEventWithPath(string path)
  {
    var service = this.FindService(this.GetServiceName(path));
    if (!service.Events.TryGetValue(path, out var eventDeclaration))
    {
      throw new InvalidOperationException($"The event [{path}] could not be found");
    }

    return eventDeclaration;
  }

  public IMfDOperationDeclaration FindOperationWithPath(string path)
  {
    var service = this.FindService(this.GetServiceName(path));
    if (!service.Operations.TryGetValue(path, out var operation))
    {
      throw new InvalidOperationException($"The operation [{path}] could not be found");
    }

    return operation;
  }

  public bool HasService(string name)
  {
    if (name is null)
    {
      return false;
    }

    return this.serviceCatalog.ContainsKey(name);
  }

  /// <summary>
  /// Unlike FindOperationWithPath, a null or malformed path gives false instead of throwing.
  /// </summary>
  public bool HasOperationWithPath(string path)
  {
    if (!this.TrySplitPath(path, out var splitPath))
    {
      return false;
    }

    if (!this.HasService(splitPath.serviceName))
    {
      return false;
    }

    var service = this.FindService(splitPath.serviceName);
    return service.Operations.ContainsKey(path);
  }

  public bool HasEventWithPath(string path)
  {
    if (!this.TrySplitPath(path, out var splitPath))
    {
      return false;
    }

    if (!this.HasService(splitPath.serviceName))
    {
      return false;
    }

    var service = this.FindService(splitPath!.serviceName);
    return service.Events.ContainsKey(path);
  }

  private bool TrySplitPath(string path, out (string serviceName, string operationName) splitPath)
  {
    splitPath = new(null, null);

    if (path is null)
    {
      return false;
    }

    // Exactly one dot is required: "a.b" splits, while "ab" and "a.b.c" fail.
    var pathParts = path.Split('.');
    if (pathParts.Length != 2)
    {
      return false;
    }

    splitPath = new(pathParts[0], pathParts[1]);
    return true;
  }

  private string GetServiceName(string path)
  {
    ArgumentNullException.ThrowIfNull(path, nameof(path));

    var pathComponents = path.Split('.');
    if (pathComponents.Length != 2)
    {
      throw new ArgumentException($"The path [{path}] is not valid. The path format is: service_name.operation_name or service_name.event_name]");
    }

    return pathComponents[0];
  }
}
