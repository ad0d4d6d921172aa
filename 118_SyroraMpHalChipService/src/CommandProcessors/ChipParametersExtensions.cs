/*
 * Turns a command's ChipParameters into ParameterValuePair objects bound to the memory map, either
 * to a variable found by path or to an entry of a scope's control vector. Parameters are ordered
 * with Control ones first, and each is resolved against the container. For a Write, each value is
 * pushed into the model right away. The pairs are then filtered into the RAM or NVRAM class with
 * DetectRamChanges. The nested pair classes hold the get and set logic for the two parameter
 * kinds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Enum = System.Enum;
using MemoryAction = Syrora.MpHal.ChipService.ChipCommands.MemoryAction;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ChipParametersExtensions : IChipParametersExtensions
    {
        private readonly IDetectRamChanges detectRamChanges;
        private readonly ParameterTypeComparer parameterTypeComparer;

        public ChipParametersExtensions()
        {
            detectRamChanges = new DetectRamChanges();
            parameterTypeComparer = new ParameterTypeComparer();
        }

        public IReadOnlyCollection<ParameterValuePair> CollectVariables(IMemoryMapContainer container, ChipParameterChipCommand command,
                                                                        CollectVariableType variableType)
        {
            // OrderBy is stable, so Control parameters come first and each group keeps its
            // original order.
            IOrderedEnumerable<ChipParameter> enumerable = command.ChipParameters.OrderBy(p => p, parameterTypeComparer);
            // SetValue runs inside this projection, so on a Write every parameter's value is set
            // when ToList enumerates, before the filter and whatever it keeps. A Ram-filtered call
            // therefore still sets NVRAM-class values.
            IEnumerable<ParameterValuePair> collectedVariables = enumerable.SelectMany(
                p => InitializeParameterValuePair(container, p, command.Action));

            return collectedVariables.Where(p => FilterVariable(p, variableType)).ToList();
        }

        /// <summary>
        /// Ram and Nvram split the pairs by DetectRamChanges.IsRamVariable into two disjoint sets,
        /// and All keeps every pair.
        /// </summary>
        private bool FilterVariable(ParameterValuePair parameter, CollectVariableType variableType)
        {
            switch (variableType)
            {
                case CollectVariableType.Ram:
                    return detectRamChanges.IsRamVariable(parameter.Variable);
                case CollectVariableType.Nvram:
                    return !detectRamChanges.IsRamVariable(parameter.Variable);
                case CollectVariableType.All:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("variableType");
            }
        }

        private static IEnumerable<ParameterValuePair> InitializeParameterValuePair(IMemoryMapContainer container, ChipParameter parameter, MemoryAction action)
        {
            var parameterValuePairs = new List<ParameterValuePair>();
            // Scope is parsed with Enum.TryParse, which also accepts numeric strings. If it does
            // not parse, including when it is null or empty, (ScopeTypes)Int32.MinValue is used as
            // the key for the scope lookup.
            ScopeTypes scopeTypes = Enum.TryParse(parameter.Scope, out ScopeTypes scope) ? scope : (ScopeTypes)Int32.MinValue;

            switch (parameter.ParameterType)
            {
                case "Control":
                    {
                        // A blank ScopeRecord selects the scope by type alone; otherwise the
                        // record name is used as a second key.
                        ILogicalControlVectorMemoryView controlVector = string.IsNullOrWhiteSpace(parameter.ScopeRecord) ? container.Scope[scopeTypes] : container.Scope[scopeTypes, parameter.ScopeRecord];
                        var parameterControlVectorPair = new ParameterControlVectorPair(parameter, controlVector.ControlVector);
                        parameterValuePairs.Add(parameterControlVectorPair);
                        ConditionalWrite(action, parameterControlVectorPair);
                        break;
                    }
                case "Content":
                    {
                        // Content with no Scope is looked up by Path on the whole container. The
                        // container must implement ILogicalMemoryView, or the cast throws
                        // InvalidCastException.
                        if (string.IsNullOrWhiteSpace(parameter.Scope))
                        {
                            IVariable variable = ((ILogicalMemoryView)container).SelectVariable(parameter.Path);
                            var parameterVariablePair = new ParameterVariablePair(parameter, variable);
                            parameterValuePairs.Add(parameterVariablePair);
                            ConditionalWrite(action, parameterVariablePair);
                        }
                        else
                        {
                            ILogicalControlVectorMemoryView logicalMemoryView = string.IsNullOrWhiteSpace(parameter.ScopeRecord) ? container.Scope[scopeTypes] : container.Scope[scopeTypes, parameter.ScopeRecord];
                            IVariable variable = ((ILogicalMemoryView)logicalMemoryView).SelectVariable(parameter.Path);
                            var parameterVariablePair = new ParameterVariablePair(parameter, variable);
                            parameterValuePairs.Add(parameterVariablePair);
                            ConditionalWrite(action, parameterVariablePair);
                        }

                        break;
                    }
                default:
                    // Any ParameterType other than exactly "Control" or "Content" throws, which
                    // ends the whole CollectVariables call.
                    throw new ArgumentException("Unknown chip parameter type");
            }

            return parameterValuePairs;
        }

        private static void ConditionalWrite(MemoryAction action, ParameterValuePair parameterValuePair)
        {
            if (action == MemoryAction.Write)
            {
                parameterValuePair.SetValue();
            }
        }

        /// <summary>
        /// Binds a parameter to one variable. The conversion between Parameter.Value and the
        /// variable is chosen by Parameter.Format.
        /// </summary>
        private sealed class ParameterVariablePair : ParameterValuePair
        {
            private readonly IVariable variable;

            internal ParameterVariablePair(ChipParameter parameter, IVariable variable)
                : base(parameter)
            {
                this.variable = variable;
            }

            internal override IVariable Variable => variable;

            internal override void GetValue()
            {
                GetSetValues getSetValues;
                // A new converter is created on each call. Primitive, Converted and Enum are
                // supported, and any other format throws InvalidDataException.
                switch (Parameter.Format)
                {
                    case ValueFormat.Primitive:
                        getSetValues = new PrimitiveGetSetValues();
                        break;
                    case ValueFormat.Converted:
                        getSetValues = new ConvertedGetSetValues();
                        break;
                    case ValueFormat.Enum:
                        getSetValues = new EnumGetSetValues();
                        break;
                    default:
                        throw new InvalidDataException("The format is not supported.");
                }

                Parameter.Value = getSetValues.GetValue(variable);
            }

            internal override void SetValue()
            {
                GetSetValues getSetValues;
                switch (Parameter.Format)
                {
                    case ValueFormat.Primitive:
                        getSetValues = new PrimitiveGetSetValues();
                        break;
                    case ValueFormat.Converted:
                        getSetValues = new ConvertedGetSetValues();
                        break;
                    case ValueFormat.Enum:
                        getSetValues = new EnumGetSetValues();
                        break;
                    default:
                        throw new InvalidDataException("The format is not supported.");
                }

                getSetValues.SetValue(variable, Parameter.Value);
            }
        }

        /// <summary>
        /// Binds a parameter to a named entry of a control vector, addressed by Parameter.Path.
        /// </summary>
        private sealed class ParameterControlVectorPair : ParameterValuePair
        {
            private readonly IControlVector controlVector;

            internal ParameterControlVectorPair(ChipParameter parameter, IControlVector controlVector)
                : base(parameter)
            {
                this.controlVector = controlVector;
            }

            /// <summary>
            /// The control variable is looked up again on every access rather than stored.
            /// </summary>
            internal override IVariable Variable => controlVector.GetControlVariable(Parameter.Path);

            internal override void SetValue()
            {
                // Only int and double values are accepted. A double goes through Convert.ToInt32,
                // which rounds to the nearest integer with ties to even: 2.5 becomes 2 and 3.5
                // becomes 4. Any other type, such as a long or a string, throws
                // InvalidOperationException.
                if (Parameter.Value is int valueInt)
                {
                    controlVector[Parameter.Path] = valueInt;
                }
                else if (Parameter.Value is double valueDouble)
                {
                    controlVector[Parameter.Path] = Convert.ToInt32(Parameter.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    throw new InvalidOperationException("Invalid type!");
                }
            }

            internal override void GetValue()
            {
                Parameter.Value = controlVector[Parameter.Path];
            }
        }

        /// <summary>
        /// Sorts "Control" before everything else. Equal types compare as 0, x being Control gives
        /// -1, and any other mismatch gives 1; for example, comparing Content with Control gives 1,
        /// so Control sorts first.
        /// </summary>
        private class ParameterTypeComparer : IComparer<ChipParameter>
        {
            public int Compare(ChipParameter x, ChipParameter y)
            {
                if (string.Equals(x.ParameterType, y.ParameterType))
                {
                    return 0;
                }

                if (x.ParameterType.Equals("Control"))
                {
                    return -1;
                }

                // Content
                return 1;
            }
        }
    }
}
