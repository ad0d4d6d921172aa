/*
 * Collects operations for one package, checking each against the service catalog before adding it,
 * and sets the package flags through fluent calls.
 */
namespace Syrora.MpHal.MfDServiceManager;

internal class MfDServiceOperationPackageBuilder : IMfDServiceOperationPackageBuilder
{
  /// <summary>
  /// Every name added is looked up here as a "service.name" path; a miss throws from the catalog.
  /// </summary>
  private readonly IMfDServiceCatalog catalog;
  private readonly MfDServiceOperationPackage serviceOperationPackage = new();
  private readonly IList<IMfDServiceOperation> operations = new List<IMfDServiceOperation>();

  public MfDServiceOperationPackageBuilder(IMfDServiceCatalog catalog)
  {
    this.catalog = catalog ?? throw new ArgumentNullException(nameof(catalog));
  }

  public IMfDServiceOperationPackageBuilder AddKeepSession()
  {
    this.serviceOperationPackage.KeepSession = true;
    return this;
  }

  /// <summary>
  /// Input keys are checked twice: unknown keys fail first, then every declared input must be
  /// present, so all declared inputs are required. Example: declared inputs [a, b] with input {a,
  /// c} throws for c before b's absence is reported.
  /// </summary>
  public IMfDServiceOperationPackageBuilder AddOperation(
    IMfDOperationDeclaration operation,
    Dictionary<string, object?> input,
    out IMfDServiceOperation serviceOperation)
  {
    ArgumentNullException.ThrowIfNull(operation, nameof(operation));

    var catalogedOperation = this.catalog
      .FindOperationWithPath(operation.Name);

    var inputKeys = input
      .Keys
      .Where(i => !catalogedOperation.HasInput(i))
      .ToArray();
    if (inputKeys.Any())
    {
      throw new InvalidOperationException($"The input parameters [{string.Join(", ", inputKeys)}] to operation [{operation.Name}] are not valid. Valid input is [{string.Join(", ", catalogedOperation.Input)}]");
    }

    var missingRequiredInput = catalogedOperation
      .Input
      .Where(i => !input.ContainsKey(i))
      .ToArray();
    if (missingRequiredInput.Any())
    {
      throw new InvalidOperationException($"The input [{string.Join(", ", missingRequiredInput)}] to operation [{operation.Name}] is missing. Expected input is [{string.Join(", ", catalogedOperation.Input)}]");
    }

    // Stored by reference, so the caller's input dictionary becomes the operation's input.
    serviceOperation = new MfDServiceOperation(operation.Name, input);
    this.operations.Add(serviceOperation);
    return this;
  }

  public IMfDServiceOperationPackageBuilder AddSubscribeEventOperations(params IMfDEventDeclaration[] operationDeclarations)
  {
    this.AddEventOperation(operationDeclarations, OperationKind.Subscribe);
    return this;
  }

  public IMfDServiceOperationPackageBuilder AddUnsubscribeEventOperations(params IMfDEventDeclaration[] operationDeclarations)
  {
    this.AddEventOperation(operationDeclarations, OperationKind.Unsubscribe);
    return this;
  }

  /// <summary>
  /// Rejects a null array or any null element, then rejects the call if any requested name is
  /// already in the package, whether added as an event or a normal operation; that check runs
  /// before anything is added.
  /// </summary>
  private void AddEventOperation(IMfDEventDeclaration[] operationDeclarations, OperationKind operationKind)
  {
    if (operationDeclarations is null || operationDeclarations.Any(x => x is null))
    {
      throw new ArgumentNullException(nameof(operationDeclarations));
    }

    if (this.operations.Any((x) => operationDeclarations.Any((y) => y.Name == x.Name)))
    {
      throw new InvalidOperationException("The operation is already present in the package");
    }

    foreach (var operation in operationDeclarations)
    {
      // The lookup result is discarded; it only makes an unknown or malformed event path throw.
      _ = this.catalog.FindEventWithPath(operation.Name);
      IMfDServiceOperation serviceOperation = new MfDServiceOperation(operation.Name, operationKind);
      this.operations.Add(serviceOperation);
    }
  }

  public IMfDServiceOperationPackageBuilder AddStartAccessSemaphore()
  {
    this.serviceOperationPackage.StartAccessSemaphore = true;
    return this;
  }

  public IMfDServiceOperationPackageBuilder AddStopAccessSemaphore()
  {
    this.serviceOperationPackage.StopAccessSemaphore = true;
    return this;
  }

  /// <summary>
  /// Hands out the builder's own package and list rather than copies, so operations added after
  /// Build also appear in the returned package.
  /// </summary>
  public IMfDServiceOperationPackage Build()
  {
    this.serviceOperationPackage.Operations = this.operations;
    return this.serviceOperationPackage;
  }

  public IMfDServiceOperationPackageBuilder SetMinimumSessionRequiredSession(SessionType sessionType)
  {
    this.serviceOperationPackage.MinimumRequiredSession = sessionType;
    return this;
  }
}
