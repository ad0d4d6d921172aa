using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Syrora.MpHal.ProdRegsTransformationEngine;

/// <summary>
/// The Data keys below are read by BuildMessage to enrich the message; a producer has to store
/// values under them with the expected types.
/// </summary>
[Serializable]
public class ProdRegsTransformationException : Exception
{
    /// <summary>
    /// Data key for name of the transformation instance.
    /// </summary>
    public const string TransformationNameKey = "TransformationName";

    /// <summary>
    /// Data key for program slot.
    /// </summary>
    public const string SourceProgramKey = "SourceProgram";

    /// <summary>
    /// Data key for the effect records that are assigned in a transformation.
    /// </summary>
    public const string TargetRecordsKey = "TargetRecords";

    /// <summary>
    /// Data key for the input parameters of the transformation.
    /// </summary>
    public const string TransformationInputKey = "TransformationInput";

    /// <summary>
    /// Data key for name of the function, that raised the exception.
    /// </summary>
    public const string FunctionNameKey = "FunctionName";

    /// <summary>
    /// Initialize a new instance of the <see cref="ProdRegsTransformationException"/> class.
    /// </summary>
    public ProdRegsTransformationException()
    {
    }

    /// <summary>
    /// Write the specified name and description into the exception.
    /// </summary>
    /// <param name="message">Explanation of why the validation went wrong.</param>
    public ProdRegsTransformationException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Write the specified name and description into the exception.
    /// </summary>
    /// <param name="message">Explanation of why the validation went wrong.</param>
    /// <param name="innerException">Original exception that have been encountered during execution.</param>
    public ProdRegsTransformationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// A constructor which is used when the exception is deserialized (for example when working with MPVC logging). Typically not used in running code.
    /// </summary>
    protected ProdRegsTransformationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Creates a production registry transformation exception for parser errors.
    /// </summary>
    /// <param name="innerException">The original exception.</param>
    /// <returns>The new production registry transformation exception.</returns>
    public static ProdRegsTransformationException CreateParserException(Exception innerException)
    {
        // The non-breaking space keeps the headline and its text visually joined in the formatted
        // message.
        var message = BuildMessage(innerException, "Error when parsing transformation part:\u00A0");
        return new ProdRegsTransformationException(message, innerException);
    }

    /// <summary>
    /// Creates a production registry transformation exception for executor errors.
    /// </summary>
    /// <param name="innerException">The original exception.</param>
    /// <returns>The new production registry transformation exception.</returns>
    public static ProdRegsTransformationException CreateExecutionException(Exception innerException)
    {
        var message = BuildMessage(innerException, "Error when running transformation part:\u00A0");
        return new ProdRegsTransformationException(message, innerException);
    }

    /// <summary>
    /// Only one level of AggregateException is unwrapped, and only its first inner exception is
    /// reported.
    /// </summary>
    private static string BuildMessage(Exception innerException, string headline)
    {
        // Unwrap additional aggregate exceptions from the parallel task exceptions.
        if (innerException is AggregateException aggregateException)
        {
            innerException = aggregateException.InnerException;
        }

        var innerExceptionMessage = innerException.Message;
        // A Data entry with the wrong type turns into null through the as casts. A wrong type for
        // target records or input would then throw when Any is called below.
        var transformationName = innerException.Data.Contains(TransformationNameKey) ? innerException.Data[TransformationNameKey] as string : "NA";
        var programSlot = innerException.Data.Contains(SourceProgramKey) ? innerException.Data[SourceProgramKey] as string : null;
        // The defaults are empty collections, so the Any checks skip those sections when the keys
        // are absent.
        var targetRecords = innerException.Data.Contains(TargetRecordsKey) ? innerException.Data[TargetRecordsKey] as IEnumerable<string> : Array.Empty<string>();
        var transformationInput = innerException.Data.Contains(TransformationInputKey) ? innerException.Data[TransformationInputKey] as IDictionary<string, object> : new Dictionary<string, object>();
        var functionName = innerException.Data.Contains(FunctionNameKey) ? innerException.Data[FunctionNameKey] as string : null;

        var stringBuilder = new StringBuilder();

        stringBuilder.AppendLine(headline)
            .Append("Cause of failure:\u00A0")
            .AppendLine(innerExceptionMessage)
            .Append("Transformation name: ")
            .AppendLine(transformationName);

        if (functionName != null)
        {
            stringBuilder.Append("Function name:\u00A0")
                .AppendLine(functionName);
        }

        if (programSlot != null)
        {
            stringBuilder.Append("Source program slot:\u00A0")
                .AppendLine(programSlot);
        }

        if (targetRecords.Any())
        {
            // Aggregate is safe here only because Any guarantees at least one element. Two records
            // give "a, b".
            var targetRecordsString = targetRecords.Aggregate((result, nextItem) => $"{result}, {nextItem}");
            stringBuilder.Append("Target effect records:\u00A0")
                .AppendLine(targetRecordsString);
        }

        if (transformationInput.Any())
        {
            var keyValueStrings = transformationInput.Select(keyValuePair => $"{keyValuePair.Key}={keyValuePair.Value}");
            // Pairs are joined with "; ", for example "x=1; y=2".
            var transformationInputString = keyValueStrings.Aggregate((parameterString, keyValueString) => $"{parameterString}; {keyValueString}");
            stringBuilder.Append("Input parameters:\u00A0")
                .AppendLine(transformationInputString);
        }

        return stringBuilder.ToString();
    }
}
