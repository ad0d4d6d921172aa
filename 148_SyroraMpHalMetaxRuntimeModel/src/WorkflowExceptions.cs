/*
 * Defines the exceptions raised while running and parsing workflows. WorkflowActivityException
 * extends WorkflowRuntimeException with the activity name, input parameters, output parameters and
 * output, and its ToString writes these out as a report. WorkflowParseException derives from
 * Exception directly, so a handler for WorkflowRuntimeException does not catch it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class WorkflowRuntimeException : Exception
    {
        public WorkflowRuntimeException()
        {
        }

        public WorkflowRuntimeException(string message) : base(message)
        {
        }

        public WorkflowRuntimeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// There is some reading/writing, that dosent work for some reason. Isn't that a gread mystery
    /// </summary>
    public class WorkflowActivityException : WorkflowRuntimeException
    {
        /// <summary>
        /// These four fields are set only by the full constructor, and the other constructors leave
        /// them null.
        /// </summary>
        private readonly string name;
        private readonly IDictionary<string, object> inputParameter;
        private readonly IDictionary<string, object> outputParameter;
        private readonly IDictionary<string, object> output;

        public WorkflowActivityException()
        {
        }

        public WorkflowActivityException(string message) : base(message)
        {
        }

        public WorkflowActivityException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public WorkflowActivityException(string message, string name, IDictionary<string, object> inputParameter, IDictionary<string, object> outputParameter, IDictionary<string, object> output, Exception innerException) : base(message, innerException)
        {
            this.name = name;
            this.inputParameter = inputParameter;
            this.outputParameter = outputParameter;
            this.output = output;
        }

        public string Name => name;

        public IDictionary<string, object> InputParameters => inputParameter;

        public IDictionary<string, object> OutputParameters => outputParameter;

        public IDictionary<string, object> Output => output;

        /// <summary>
        /// Writes the message and the name. Then each of the three dictionaries is written as one
        /// "Key: '...'; Value: '...'" line per entry, or as an "empty" line when it is null or has
        /// no entries. Last comes base.ToString(), which repeats the message and adds the type,
        /// inner exception and stack trace.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.AppendLine(Message);
            stringBuilder.Append("Name: ");
            stringBuilder.AppendLine(name);
            // The null-conditional Any() compared with true treats a null dictionary like an empty
            // one.
            if (inputParameter?.Any() is true)
            {
                stringBuilder.AppendLine("InputParameters:");
                var input = inputParameter.Select(kv => string.Format(CultureInfo.InvariantCulture, "Key: '{0}'; Value: '{1}'", kv.Key, kv.Value));
                // Entries are joined with ",\r\n" whatever the platform, while AppendLine ends
                // each line with Environment.NewLine.
                stringBuilder.AppendLine(string.Join(",\r\n", input));
            }
            else
            {
                stringBuilder.AppendLine("InputParameters are empty");
            }

            if (outputParameter?.Any() is true)
            {
                stringBuilder.AppendLine("OutputParameters:");
                // This block-local output hides the field of the same name, so the third section
                // reads the field as this.output.
                var output = outputParameter.Select(kv => string.Format(CultureInfo.InvariantCulture, "Key: '{0}'; Value: '{1}'", kv.Key, kv.Value));
                stringBuilder.AppendLine(string.Join(",\r\n", output));
            }
            else
            {
                stringBuilder.AppendLine("OutputParameters are empty");
            }

            if (this.output?.Any() is true)
            {
                stringBuilder.AppendLine("Output:");
                var output = this.output.Select(kv => string.Format(CultureInfo.InvariantCulture, "Key: '{0}'; Value: '{1}'", kv.Key, kv.Value));
                stringBuilder.AppendLine(string.Join(",\r\n", output));
            }
            else
            {
                stringBuilder.AppendLine("Output is empty");
            }


            stringBuilder.AppendLine(base.ToString());
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Uses the same three standard constructors as WorkflowRuntimeException, but with no workflow
    /// data attached.
    /// </summary>
    public class WorkflowParseException : Exception
    {
        public WorkflowParseException()
        {
        }

        public WorkflowParseException(string message) : base(message)
        {
        }

        public WorkflowParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
