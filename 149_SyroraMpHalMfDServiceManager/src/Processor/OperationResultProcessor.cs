/*
 * Copies chip command results back into the operations that produced them, decoding detect-info
 * results into a merged property dictionary.
 */
namespace Syrora.MpHal.MfDServiceManager.Processor;

using ChipService.ChipCommands;
using HiidTransformationEngine;

internal class OperationResultProcessor : IOperationResultProcessor
{
  private readonly IHiidTransformationEngine hiidTransformationEngine;

  public OperationResultProcessor(
    IHiidTransformationEngine hiidTransformationEngine)
  {
    this.hiidTransformationEngine = hiidTransformationEngine;
  }

  public void ProcessOperationResult(
    IMfDServiceOperation[] operations,
    HIChipCommand[] commands)
  {
    // Subscription operations and commands whose name starts with "subscription_service" are
    // dropped, and the rest are paired by position, so the i-th remaining command must belong to
    // the i-th remaining operation.
    var mfdOperations = operations.Where(x => x.OperationKind == OperationKind.Normal).ToArray();
    var mfdCommands = commands.Where(x => !x.CommandName.StartsWith("subscription_service", StringComparison.Ordinal)).ToArray();
    for (var i = 0; i < mfdOperations.Length; i++)
    {
      var operation = mfdOperations[i];
      var command = mfdCommands[i];
      if (this.IsDetectInfoOperation(operation))
      {
        this.DecodeDetectInfoResult(operation, command);
      }
      else
      {
        // Every output key is copied, overwriting any value already in the operation's output.
        foreach (var output in command.Output)
        {
          operation.Output[output.Key] = output.Value;
        }
      }
    }
  }

  /// <summary>
  /// Only the "data" output is kept; its AdditionalDetectInformation entries are copied, and when
  /// HiidVersion and Variables have the expected types the HIID-transformed properties, minus the
  /// correlation id, are added. A key present in both sources makes ToDictionary throw
  /// ArgumentException.
  /// </summary>
  private void DecodeDetectInfoResult(IMfDServiceOperation operation, HIChipCommand command)
  {
    foreach (var output in command.Output)
    {
      if (output.Key != "data")
      {
        continue;
      }

      var data = (Dictionary<string, object?>)output.Value;
      // The indexer throws KeyNotFoundException if the key is absent; a value of another type
      // becomes null and yields an empty result.
      var additionalDetectInfo = data["AdditionalDetectInformation"] as IReadOnlyDictionary<string, object?>;
      var result = additionalDetectInfo is null
        ? new Dictionary<string, object?>()
        : additionalDetectInfo.ToDictionary(k => k.Key, v => v.Value);

      if (data["HiidVersion"] is Version hiidVersion
          && data["Variables"] is Dictionary<string, object?> variables)
      {
        // EsPlatformTargetUid must be a boxed int, otherwise the unboxing cast throws.
        var hiidData = this.hiidTransformationEngine.TransformToHiidData(hiidVersion, variables, (int)data["EsPlatformTargetUid"]!);
        hiidData = HearingInstrumentContracts.HiidData.RemoveHiidProperties(
          hiidData,
          "HIID.ApplicationStagingInfo.HiCorrelationId");

        result = result
          .Concat(hiidData.Properties)
          .ToDictionary(k => k.Key, v => v.Value);
      }

      operation.Output[output.Key] = result;
    }
  }

  private bool IsDetectInfoOperation(IMfDServiceOperation operation)
  {
    return operation.Name switch
    {
      "detect_info.get_detect_info"
      or "detect_info.get_hiid"
      or "detect_info.get_ssm_info"
      or "detect_info.get_version"
      or "detect_info.get_app_state"
          => true,
      _ => false,
    };
  }
}
