/*
 * Builds a command's payload by walking a named step chain: Encode starts at firstStep, runs each
 * step, and follows NextStep until it is blank or unknown. Action steps either append bits to one
 * bit list through EncoderBase or compute values such as a binary length, a conditional choice or
 * the expected result length. Computed values and assign steps are written back into the caller's
 * parameters dictionary under the target slot's name, so later steps can take them as arguments.
 * The bit list is packed into bytes, padded with zero bits, at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class Encoder : EncoderBase, IEncoder
    {
        private readonly CommandDefinition definition;
        private readonly string firstStep;
        private readonly Dictionary<string, Step> encodeSteps;

        /// <summary>
        /// -1 means no setResultLength step has run on this instance; the copy constructor starts a
        /// copy back at -1.
        /// </summary>
        public int ResultLength { get; private set; } = -1;

        public Encoder(CommandDefinition definition,
                       IEnumerable<Step> commandSteps,
                       string firstStep)
        {
            this.definition = definition;
            this.firstStep = firstStep;
            // ToDictionary throws ArgumentException when two steps share a name.
            encodeSteps = commandSteps.ToDictionary(step => step.Name, step => step);
        }

        /// <summary>
        /// Shares the definition and step lookup with the source; a null source throws
        /// NullReferenceException here, unlike the decoder's copy constructor.
        /// </summary>
        internal Encoder(Encoder encoder)
        {
            definition = encoder.definition;
            firstStep = encoder.firstStep;
            encodeSteps = encoder.encodeSteps;
            ResultLength = -1;
        }

        public byte[] Encode(IDictionary<string, object> parameters)
        {
            return Encode(parameters, null, null);
        }

        public byte[] Encode(IDictionary<string, object> parameters, ILogger logger, string operationName)
        {
            // With no first step the payload is an empty array and no parameters are touched.
            if (string.IsNullOrWhiteSpace(firstStep))
            {
                return [];
            }

            if (!encodeSteps.TryGetValue(firstStep, out Step currentStep))
            {
                throw new InvalidOperationException("first step not found: " + firstStep);
            }

            // Fields are collected as single bits so packed widths can follow each other without
            // byte alignment.
            var payload = new List<bool>();
            while (currentStep != null)
            {
                if (currentStep is StepAction actionStep)
                {
                    // The cast succeeds for Dictionary<string, object>, while an IDictionary
                    // without the read-only interface reaches GetArguments as null; reversing
                    // leaves the first argument on top of the stack.
                    var argumentsStack = new Stack<object>(actionStep.GetArguments<object>(parameters as IReadOnlyDictionary<string, object>).Reverse());

                    switch (actionStep.Action)
                    {
                        case "putDataInt":
                            {
                                PutDataInt(argumentsStack, payload);
                                break;
                            }
                        case "putDataUInt":
                            {
                                PutDataUInt(argumentsStack, payload);
                                break;
                            }
                        case "putDataBinary":
                            {
                                PutDataBinary(argumentsStack, payload);
                                break;
                            }
                        case "putDataCBORBinary":
                            {
                                PutDataCborBinary(logger, operationName, argumentsStack, payload);
                                break;
                            }
                        case "putDataBoolean":
                            {
                                PutDataBoolean(argumentsStack, payload);
                                break;
                            }
                        case "setResultLength":
                            {
                                // The argument must be a boxed int; the value is only recorded and
                                // adds nothing to the payload.
                                ResultLength = (int)argumentsStack.Pop();
                                break;
                            }
                        case "getBinaryLength":
                            {
                                // Stores the byte count under the target parameter so a later
                                // step, such as a putDataUInt, can take it as an argument.
                                var binary = (byte[])argumentsStack.Pop();

                                ParameterDefinition parameterDefinition = definition.Parameters.GetParameter(currentStep.TargetSlot);
                                parameters[parameterDefinition.Name] = binary.Length;
                                break;
                            }
                        case "chooseInt":
                            {
                                // The arguments are condition, value if true and value if false:
                                // for (true, 4, 8) the target parameter becomes 4, and nothing is
                                // written to the payload.
                                bool condition = (bool)argumentsStack.Pop();
                                object ifTrue = argumentsStack.Pop();
                                object ifFalse = argumentsStack.Pop();

                                ParameterDefinition parameterDefinition = definition.Parameters.GetParameter(currentStep.TargetSlot);
                                parameters[parameterDefinition.Name] = condition ? ifTrue : ifFalse;
                                break;
                            }
                        case "putDataString":
                            {
                                PutDataString(argumentsStack, payload);
                                break;
                            }

                        case "putDataVector":
                            {
                                PutDataVector(argumentsStack, payload);
                                break;
                            }
                        case "putDataMatrix":
                            {
                                PutDataMatrix(argumentsStack, payload);
                                break;
                            }

                        case "putDataVectorUInt":
                            {
                                PutDataVectorUInt(argumentsStack, payload);
                                break;
                            }
                        default:
                            throw new InvalidOperationException("Unknown encode action: " + actionStep.Action);
                    }
                }

                if (currentStep is StepAssignSource assignSourceStep)
                {
                    ParameterDefinition parameterDefinition = definition.Parameters.GetParameter(currentStep.TargetSlot);
                    // The source is read with the indexer, so its name must already be in
                    // parameters, as input or from an earlier step; a missing key throws
                    // KeyNotFoundException.
                    parameters[parameterDefinition.Name] = parameters[definition.Parameters.GetParameter(assignSourceStep.SourceSlot).Name];
                }

                if (currentStep is StepAssignValue assignValueStep)
                {
                    ParameterDefinition parameterDefinition = definition.Parameters.GetParameter(currentStep.TargetSlot);
                    parameters[parameterDefinition.Name] = assignValueStep.Value;
                }

                if (string.IsNullOrWhiteSpace(currentStep.NextStep)
                    || !encodeSteps.TryGetValue(currentStep.NextStep, out currentStep))
                {
                    currentStep = null;
                }
            }

            // Trailing bits are padded with zeros to fill the last byte.
            return ToByteArray(payload);
        }
    }
}
