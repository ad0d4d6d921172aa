/*
 * Holds one named operation with its input and an output dictionary that OperationResultProcessor
 * fills; the kind-taking constructor gives an empty input, the other leaves OperationKind at the
 * enum default.
 */
namespace Syrora.MpHal.MfDServiceManager;
using MfdServiceState;

internal class MfDServiceOperation : IMfDServiceOperation
{
  public MfDServiceOperation(string name, IDictionary<string, object?>? input)
  {
    this.Name = name;
    this.Input = input;
    this.Output = new Dictionary<string, object?>();
  }

  public MfDServiceOperation(string name, OperationKind operationKind) : this(name, new Dictionary<string, object?>())
  {
    this.OperationKind = operationKind;
  }

  public string Name { get; }

  public OperationKind OperationKind { get; }

  public IDictionary<string, object?> Input { get; }

  public IDictionary<string, object?> Output { get; }
}
