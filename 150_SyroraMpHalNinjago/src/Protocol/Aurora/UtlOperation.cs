/*
 * Adapts an internal HI command into an Aurora operation, handing encoding and decoding to the
 * parent command and reading the service id, operation code and name from it. When a failed result
 * is assigned to Result, its status code is matched against the parent's status codes and the
 * supplied error-id and retry mappings are applied. Decode runs only while Result reports success,
 * so the result must be set before decoding.
 */
namespace Syrora.MpHal.Ninjago.Protocol.Aurora;


using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.UTL;


/// UTL/HI implementation of Aurora Operation.
/// Knows how to encode, decode.
public class UtlOperation : IUtlOperation
{
    /// <summary>
    /// Built on first access from the parent's status codes, copied into Aurora status objects and
    /// materialised once with ToList.
    /// </summary>
    private readonly Lazy<IEnumerable<CommandStatusCode>> commandStatusCodes;

    public IInternalHICommand ParentHiCommand { get; set; }

    public string Name => ParentHiCommand.Name;

    public Func<string, CommandStatusCode, ErrorId> ToErrorId { get; set; }

    public Func<string, CommandStatusCode, bool?> ToRetry { get; }


    public IEnumerable<CommandStatusCode> CommandStatusCodes => commandStatusCodes.Value;


    /// <summary>
    /// Successful results are stored untouched. For a failure, an unknown status code leaves the
    /// result as given. A known code gets its retry flag overridden when ToRetry returns non-null,
    /// and its status set at the operation layer with the mapped error id. Context-specific UTL
    /// responses also get the status name as their message.
    /// </summary>
    public ExecutionResult Result
    {
        get => result;
        set
        {
            result = value;
            if (!result.Success)
            {
                var statusCode = result.OperationStatusCode;
                var metaxCommandStatus = CommandStatusCodes.FirstOrDefault(c => c.Value == statusCode);

                if (metaxCommandStatus == null)
                {
                    return;
                }

                var retry = ToRetry?.Invoke(Name, metaxCommandStatus);
                if (retry != null)
                {
                    result.Retry = retry.Value;
                }

                result.SetStatus(statusCode, LayerCode.Operation, ToErrorId(Name, metaxCommandStatus));
                if (result is UtlExecutionResult { ResponseStatus.IsContextSpecific: true } executionResult)
                {
                    executionResult.Message = metaxCommandStatus.Name;
                }
            }
        }
    }

    private ExecutionResult result = new UtlExecutionResult(LayerCode.Undefined,
        ErrorId.Undefined, "");

    internal UtlOperation()
    {
    }

    public UtlOperation(IInternalHICommand parent, Func<string, CommandStatusCode, ErrorId> toErrorId,
        Func<string, CommandStatusCode, bool?>? toRetry = null)
    {
        ParentHiCommand = parent;
        commandStatusCodes = new Lazy<IEnumerable<CommandStatusCode>>(() =>
            parent.StatusCodes.Select(x =>
                new Protocol.Aurora.CommandStatusCode() { Name = x.Name, Value = x.Value, Retry = x.Retry }).ToList());
        ToErrorId = toErrorId;
        ToRetry = toRetry;
    }

    public int ServiceId => ParentHiCommand.ServiceId;


    public int Code => ParentHiCommand.OperationCode;

    public byte[] Encode()
    {
        return Encode(null, null);
    }

    public byte[] Encode(ILogger? logger, string? operationName)
    {
        return ParentHiCommand.EncodeRequest(logger, operationName);
    }

    public void Decode(byte[] response)
    {
        Decode(response, null, null);
    }

    /// <summary>
    /// A failed Result skips decoding, so the response bytes are ignored.
    /// </summary>
    public void Decode(byte[] response, ILogger? logger, string? operationName)
    {
        if (!Result.Success)
        {
            return;
        }
        ParentHiCommand.DecodeResponse(response, logger, operationName);
    }

    public void Accept(IOperationVisitor visitor)
    {
        visitor.Visit(this);
    }
}
