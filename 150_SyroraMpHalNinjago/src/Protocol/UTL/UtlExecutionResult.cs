/*
 * Carries the outcome of a UTL operation: the byte constructor turns a status code into a
 * ResponseStatus and marks failures as InstrumentOperationFailed, while the other constructor
 * records a layer, error id and message without a status code. Message combines the stored
 * description with the status, and the IsError overloads compare the code with one built from a
 * status detail.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal class UtlExecutionResult: ExecutionResult
    {
        public override bool Success => ResponseStatus.IsSuccess;

        private string description;
        public override string Message
        {
            get
            {
                // With a code of -1 only the description is shown; otherwise an empty description
                // yields the status text, and a non-empty one is followed by either the raw code,
                // for context-specific statuses, or the status text.
                if (OperationStatusCode == -1)
                {
                    return description;
                }

                if (string.IsNullOrEmpty(description)) 
                {
                    return ResponseStatus.ToString();
                }

                return description + ": " + (ResponseStatus.IsContextSpecific
                    ? OperationStatusCode.ToString()
                    : ResponseStatus.ToString());
            }
            set { description = value; }
        }

        public UtlExecutionResult(byte code)
        {
            ResponseStatus = new ResponseStatus(code);
            OperationStatusCode = code;
            LayerCode = LayerCode.Operation;

            if (!ResponseStatus.IsSuccess)
            {
                ErrorId = ErrorId.InstrumentOperationFailed;
            }
        }

        public UtlExecutionResult(
            LayerCode layerCode = LayerCode.Undefined,
            ErrorId errorId = ErrorId.Undefined,
            string message = "")
        {
            LayerCode = layerCode;
            ErrorId = errorId;
            description = message;
        }

        public ResponseStatus ResponseStatus { get; } = new ResponseStatus(0);

        public bool IsError(ServerErrorDetail internalServerError)
        {
            return OperationStatusCode == ResponseStatus.CreateCode(internalServerError);
        }

        public bool IsError(SuccessDetail requestAccepted)
        {
            return OperationStatusCode == ResponseStatus.CreateCode(requestAccepted);
        }

        public bool IsError(ClientErrorDetail badRequest)
        {
            return OperationStatusCode == ResponseStatus.CreateCode(badRequest);
        }

        public override string ToString()
        {
            return $"Success: {Success}, {ResponseStatus}";
        }
    }
}
