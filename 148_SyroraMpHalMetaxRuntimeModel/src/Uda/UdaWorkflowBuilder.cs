/*
 * Turns parsed workflow XML nodes into an in-memory workflow: a caller feeds it the header, the
 * input, output and local parameter nodes, and one node per step, then asks for the finished
 * IUdaWorkflow. Each Add call converts one node into a parameter or step object and appends it to
 * the builder's own lists, so steps keep the order in which they were added. Literal text from the
 * XML goes through ConvertFromString, which turns it into a typed CLR value according to its kind.
 * This covers parameter values, enumeration entries, assigned values and argument values.
 * AddHeaderInfo sets the name and first step, and BuildOutput packs everything collected so far
 * into a UdaWorkflowBase.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Numerics;

    using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

    /// <summary>
    /// One instance gathers the state of a single workflow; its lists are only appended to and
    /// never cleared.
    /// </summary>
    internal class UdaWorkflowBuilder : IUdaBuilder<IUdaWorkflow>
    {
        /// <summary>
        /// Maps each supported parameter kind to the CLR type recorded on a UdaParameter, and
        /// AddParameter throws for any kind missing here. Item is stored as a string and the struct
        /// kinds as string-keyed dictionaries, though ConvertFromString has no case for the struct
        /// kinds.
        /// </summary>
        private static readonly Dictionary<KindType, Type> typeMappings = new Dictionary<KindType, Type>
                                                                              {
                                                                                  { KindType.UByte, typeof(byte) },
                                                                                  { KindType.Double, typeof(double) },
                                                                                  { KindType.VectorDouble, typeof(double[]) },
                                                                                  { KindType.MatrixDouble, typeof(double[][]) },
                                                                                  { KindType.Int, typeof(int) },
                                                                                  { KindType.VectorInt, typeof(int[]) },
                                                                                  { KindType.MatrixInt, typeof(int[][]) },
                                                                                  { KindType.UInt, typeof(uint) },
                                                                                  { KindType.String, typeof(string) },
                                                                                  { KindType.Boolean, typeof(bool) },
                                                                                  { KindType.Binary, typeof(byte[]) },
                                                                                  { KindType.VectorBinary, typeof(byte[][]) },
                                                                                  { KindType.Complex, typeof(Complex) },
                                                                                  { KindType.VectorComplex, typeof(Complex[]) },
                                                                                  { KindType.MatrixComplex, typeof(Complex[][]) },
                                                                                  { KindType.Item, typeof(string) },
                                                                                  { KindType.Struct, typeof(IDictionary<string, object>) },
                                                                                  { KindType.VectorStruct, typeof(IDictionary<string, object>[]) },
                                                                                  { KindType.MatrixStruct, typeof(IDictionary<string, object>[][]) },
                                                                                  { KindType.Version, typeof(Version) },
                                                                                  { KindType.DateTime, typeof(DateTime) }
                                                                              };

        /// <summary>
        /// String.Split separators: a comma splits flat lists of values and the entries of a binary
        /// list.
        /// </summary>
        private static readonly string[] paramSplitComma = { "," };

        /// <summary>
        /// Splits the rows of a complex matrix, whose elements are themselves bracketed pairs.
        /// </summary>
        private static readonly string[] paramSplitDoubleBrackets = { "]],[[" };

        /// <summary>
        /// Splits the rows of an int or double matrix, and the bracketed pairs of a complex vector.
        /// </summary>
        private static readonly string[] paramSplitBrackets = { "],[" };

        /// <summary>
        /// Parameters and steps in the order their Add calls arrived; BuildOutput passes these list
        /// instances on.
        /// </summary>
        private readonly List<UdaParameter> parameters = new List<UdaParameter>();

        private readonly List<UdaStep> steps = new List<UdaStep>();

        private string name;

        /// <summary>
        /// Starts empty, so a workflow built without AddHeaderInfo has an empty start step name;
        /// name has no such default and stays null.
        /// </summary>
        private string startNode = string.Empty;

        public UdaWorkflowBuilder()
        {
        }

        /// <summary>
        /// Takes the workflow name and the name of the step where execution begins from the XML
        /// root. Call it before BuildOutput, or the result has a null name and an empty start step.
        /// </summary>
        public void AddHeaderInfo(UdaXmlRoot rootNode)
        {
            this.name = rootNode.Name;
            this.startNode = rootNode.FirstStep;
        }

        /// <summary>
        /// Inputs, outputs and locals all go through AddParameter and differ only in the Direction
        /// they record.
        /// </summary>
        public void AddInput(InputXmlNode inputNode)
        {
            this.AddParameter(inputNode, Direction.In);
        }

        public void AddOutput(OutputXmlNode outputNode)
        {
            this.AddParameter(outputNode, Direction.Out);
        }

        public void AddLocal(LocalXmlNode localNode)
        {
            this.AddParameter(localNode, Direction.Local);
        }

        /// <summary>
        /// Builds a step that names a function task, with its arguments and with result mappings
        /// taken from the node's result entries. The protocol and workflow task steps below follow
        /// the same shape.
        /// </summary>
        public void AddFunctionTask(StepXmlNode stepNode)
        {
            // A node with no argument list gets an empty one written back onto it, so GetArguments
            // can iterate without a null check and the step ends up with an empty argument list.
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepFunctionTask
                           {
                               FunctionTask = stepNode.FunctionTask,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               TargetSlot = stepNode.Target,
                               Arguments = GetArguments(stepNode.Arguments),
                               Results = GetResults(stepNode.Results)
                           };

            this.steps.Add(step);
        }

        /// <summary>
        /// Same as AddFunctionTask, but records the protocol task name.
        /// </summary>
        public void AddProtocolTask(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepProtocolTask
            {
                ProtocolTask = stepNode.ProtocolTask,
                StepName = stepNode.Name,
                NextStep = stepNode.Next,
                TargetSlot = stepNode.Target,
                Arguments = GetArguments(stepNode.Arguments),
                Results = GetResults(stepNode.Results)
            };

            this.steps.Add(step);
        }

        /// <summary>
        /// Same shape again, naming a nested workflow task.
        /// </summary>
        public void AddWorkflowTask(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepWorkflowTask
            {
                WorkflowTask = stepNode.WorkflowTask,
                StepName = stepNode.Name,
                NextStep = stepNode.Next,
                TargetSlot = stepNode.Target,
                Arguments = GetArguments(stepNode.Arguments),
                Results = GetResults(stepNode.Results)
            };

            this.steps.Add(step);
        }

        /// <summary>
        /// Action steps carry arguments and a target slot but no result mappings.
        /// </summary>
        public void AddAction(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepAction
                            {
                                Action = stepNode.Action,
                                StepName = stepNode.Name,
                                NextStep = stepNode.Next,
                                TargetSlot = stepNode.Target,
                                Arguments = GetArguments(stepNode.Arguments)
                            };

            this.steps.Add(step);
        }

        /// <summary>
        /// The literal in Value is parsed according to ValueType while the step is built, so a
        /// malformed literal makes this call throw. For example, a Double value type with text 2.5
        /// stores the double 2.5.
        /// </summary>
        public void AddAssignValue(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepAssignValue
                           {
                               Value = ConvertFromString(stepNode.ValueType, stepNode.Value),
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               TargetSlot = stepNode.Target,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        /// <summary>
        /// Records only the source and target slot names; unlike AddAssignValue, nothing is parsed
        /// here.
        /// </summary>
        public void AddAssignSource(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepAssignSource
                           {
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               SourceSlot = stepNode.Source,
                               TargetSlot = stepNode.Target,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        /// <summary>
        /// Return steps keep only name, next step and arguments; no target slot is set.
        /// </summary>
        public void AddReturn(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepReturn
                           {
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        /// <summary>
        /// Do and Goto steps record the node's Point as PointStep alongside NextStep.
        /// </summary>
        public void AddDo(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepDo
                           {
                               PointStep = stepNode.Point,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        public void AddGoto(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepGoto
            {
                PointStep = stepNode.Point,
                StepName = stepNode.Name,
                NextStep = stepNode.Next,
                Arguments = GetArguments(stepNode.Arguments)
            };
            this.steps.Add(step);
        }

        /// <summary>
        /// Proceed steps carry only name, next step and arguments.
        /// </summary>
        public void AddProceed(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepProceed
                           {
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        /// <summary>
        /// AddNone, AddIncrease and AddDecrease never read Arguments, so they skip the empty-list
        /// defaulting the other step methods do.
        /// </summary>
        public void AddNone(StepXmlNode stepNode)
        {
            var step = new UdaStepNone
                           {
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next
                           };
            this.steps.Add(step);
        }

        /// <summary>
        /// Increase and Decrease record a source and a target slot name besides the step links.
        /// </summary>
        public void AddIncrease(StepXmlNode stepNode)
        {
            var step = new UdaStepIncrease
                           {
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               SourceSlot = stepNode.Source,
                               TargetSlot = stepNode.Target
                           };
            this.steps.Add(step);
        }

        public void AddDecrease(StepXmlNode stepNode)
        {
            var step = new UdaStepDecrease
                           {
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               SourceSlot = stepNode.Source,
                               TargetSlot = stepNode.Target
                           };
            this.steps.Add(step);
        }

        /// <summary>
        /// Throw steps carry only name, next step and arguments.
        /// </summary>
        public void AddThrow(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepThrow
                           {
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        /// <summary>
        /// The branch and loop steps (If, ElseIf, Else, While, For, Break, Continue) all record
        /// PointStep next to NextStep. For is the only one of them that also sets a target slot.
        /// </summary>
        public void AddIf(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepIf
                           {
                               PointStep = stepNode.Point,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        public void AddElseIf(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepElseIf
                           {
                               PointStep = stepNode.Point,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        public void AddElse(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepElse
                           {
                               PointStep = stepNode.Point,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        public void AddWhile(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepWhile
                           {
                               PointStep = stepNode.Point,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                           };
            this.steps.Add(step);
        }

        public void AddFor(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepFor
                           {
                               PointStep = stepNode.Point,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               TargetSlot = stepNode.Target,
                               Arguments = GetArguments(stepNode.Arguments)
                       };
            this.steps.Add(step);
        }

        public void AddBreak(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepBreak
                           {
                               PointStep = stepNode.Point,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                       };
            this.steps.Add(step);
        }

        public void AddContinue(StepXmlNode stepNode)
        {
            if (stepNode?.Arguments == null)
            {
                stepNode.Arguments = new System.Collections.ObjectModel.Collection<ArgumentXmlNode>();
            }

            var step = new UdaStepContinue
                           {
                               PointStep = stepNode.Point,
                               StepName = stepNode.Name,
                               NextStep = stepNode.Next,
                               Arguments = GetArguments(stepNode.Arguments)
                       };
            this.steps.Add(step);
        }

        /// <summary>
        /// Wraps the collected name, start step, steps and parameters in a UdaWorkflowBase; steps
        /// keep the order of the Add calls.
        /// </summary>
        public IUdaWorkflow BuildOutput()
        {
            return new UdaWorkflowBase(this.name, this.startNode, this.steps, this.parameters);
        }

        /// <summary>
        /// Creates one UdaParameter of the node's kind and direction. Its enumeration entries are
        /// converted with ConvertFromString, and so is its value when one is present.
        /// </summary>
        private void AddParameter(UdaParameterXmlNode parameterXmlNode, Direction direction)
        {
            // Each enumeration entry becomes a name-to-typed-value pair. For example, entries
            // Low=1 and High=2 on an Int parameter give {Low: 1, High: 2}. No enumerations gives
            // null, and a repeated entry name makes ToDictionary throw. This runs before the kind
            // check, so a kind ConvertFromString cannot handle fails there first when enumerations
            // exist.
            var enumeration = parameterXmlNode.Enumerations?.ToDictionary(e => e.Name, e => ConvertFromString(parameterXmlNode.Kind, e.Value));

            // Kinds absent from typeMappings are rejected here.
            if (!typeMappings.TryGetValue(parameterXmlNode.Kind, out var kindValue))
            {
                throw new InvalidOperationException("Unsupported variable type: ");
            }

            // DefaultValue is passed on as read, without conversion.
            var param = new UdaParameter(parameterXmlNode.Name, kindValue, direction, enumeration, parameterXmlNode.DefaultValue);

            // A null Value skips the assignment, so struct-kind parameters without a value pass
            // without reaching ConvertFromString.
            if (parameterXmlNode.Value != null)
            {
                param.Value = ConvertFromString(parameterXmlNode.Kind, parameterXmlNode.Value);
            }

            this.parameters.Add(param);
        }

        /// <summary>
        /// Turns argument nodes into argument objects, one per non-blank Value, Source or Action
        /// attribute. A node with two of them set yields two arguments under the same name, and a
        /// node with none yields nothing. Action arguments recurse into their own nested argument
        /// nodes.
        /// </summary>
        private static List<IUdaArgument> GetArguments(System.Collections.ObjectModel.Collection<ArgumentXmlNode> argumentXmlNodes)
        {
            var list = new List<IUdaArgument>();

            foreach (var a in argumentXmlNodes)
            {
                // Value arguments are parsed with the argument's Kind; for example, Kind Int with
                // text 0x10 gives 16.
                if (!string.IsNullOrWhiteSpace(a.Value))
                {
                    var arg = new UdaArgumentValue { Name = a.Name, Value = ConvertFromString(a.Kind, a.Value) };
                    list.Add(arg);
                }
                if (!string.IsNullOrWhiteSpace(a.Source))
                {
                    var arg = new UdaArgumentSource { Name = a.Name, SourceSlot = a.Source };
                    list.Add(arg);
                }
                if (!string.IsNullOrWhiteSpace(a.Action))
                {
                    var arg = new UdaArgumentAction { Action = a.Action, Name = a.Name, Arguments = GetArguments(a.Arguments) };
                    list.Add(arg);
                }
            }

            return list;
        }

        /// <summary>
        /// Maps each result node to a UdaResult carrying its name and target slot.
        /// </summary>
        private static List<UdaResult> GetResults(System.Collections.ObjectModel.Collection<ResultXmlNode> resultXmlNodes)
        {
            return resultXmlNodes.Select(n => new UdaResult { Name = n.Name, TargetSlot = n.Target }).ToList();
        }

        /// <summary>
        /// Converts a value to the CLR type of the given kind. A value already of that type is
        /// returned as is; anything else is turned into text with ToString and parsed. A null value
        /// returns null for every kind.
        /// </summary>
        internal static object ConvertFromString(KindType kind, object value)
        {
            if (value == null)
            {
                return null;
            }

            switch (kind)
            {
                // Only the kinds listed in these cases are handled; the struct kinds reach the
                // default and throw.
                case KindType.String:
                case KindType.Item:
                    // String and Item both come back as text.
                    return value is string ? value : value.ToString();
                case KindType.Boolean:
                    // bool.Parse accepts true or false in any letter case.
                    return value is bool ? value : bool.Parse(value.ToString());
                case KindType.UByte:
                    // Bytes are always read as hexadecimal after every 0x is removed: 0x1F and 1F
                    // both give 31, and 10 gives 16, not 10.
                    return value is byte ? (byte)value : byte.Parse(value.ToString().Replace("0x", string.Empty), NumberStyles.HexNumber);
                case KindType.Double:
                    // Invariant culture makes the dot the decimal separator whatever the machine's
                    // locale, so 2.5 parses as 2.5.
                    return value is double ? value : double.Parse(value.ToString(), CultureInfo.InvariantCulture);
                case KindType.VectorDouble:
                    // Spaces are removed before parsing, so [1.5, 2] gives {1.5, 2}.
                    return value.GetType() == typeof(double[]) ? value : StringToDoubleArray(value.ToString().Replace(" ", string.Empty));
                case KindType.MatrixDouble:
                    return value.GetType() == typeof(double[][]) ? value : ConvertMatrixDouble(value);
                case KindType.Int:
                    // Ints accept decimal or 0x-prefixed hex; see StringToIntAllowHexNumber.
                    return value is int ? value : StringToIntAllowHexNumber(value.ToString());
                case KindType.VectorInt:
                    return value.GetType() == typeof(int[]) ? value : StringToIntArray(value.ToString().Replace(" ", string.Empty));
                case KindType.MatrixInt:
                    return value.GetType() == typeof(int[][]) ? value : ConvertMatrixInt(value);
                case KindType.UInt:
                    return value is uint ? value : StringToUIntAllowHexNumber(value.ToString());
                case KindType.Complex:
                    // A single complex is written like a one-element vector, [re,im], and the
                    // first parsed element is taken, so [1,2] gives 1+2i.
                    return value is Complex ? value : StringToComplexArray(value.ToString())[0];
                case KindType.VectorComplex:
                    return value.GetType() == typeof(Complex[]) ? value : StringToComplexArray(value.ToString().Replace(" ", string.Empty));
                case KindType.MatrixComplex:
                    return value.GetType() == typeof(Complex[][]) ? value : ConvertMatrixComplex(value);
                case KindType.Binary:
                    // Binary text is a run of hex digit pairs, e.g. 0A1B gives {0x0A, 0x1B}.
                    return value.GetType() == typeof(byte[]) ? value : BinaryVector(value.ToString().AsSpan());
                case KindType.VectorBinary:
                    return value.GetType() == typeof(byte[][]) ? value : BinaryMatrix(value);
                case KindType.Version:
                    // Version.Parse reads dotted numbers, e.g. 1.2.3.
                    return value is Version ? value : Version.Parse(value.ToString());
                case KindType.DateTime:
                    // Dates are read with invariant culture, so the result does not depend on the
                    // machine's locale.
                    return value is DateTime ? value : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
                default:
                    throw new ArgumentOutOfRangeException(nameof(kind));
            }
        }

        /// <summary>
        /// Parses text like [0A1B,2C3D] into one byte array per comma-separated entry, with empty
        /// entries dropped. Only the outer brackets are stripped: the first entry loses its first
        /// character and the last entry its last. Entries in between are only trimmed.
        /// </summary>
        private static byte[][] BinaryMatrix(object value)
        {
            var rows = value.ToString().Split(paramSplitComma, StringSplitOptions.RemoveEmptyEntries);
            var byteMatrix = new byte[rows.Length][];
            for (var index = 0; index < rows.Length; index++)
            {
                var stringValue = rows[index].Trim();

                var start = 0;
                var end = stringValue.Length;
                // A single entry such as [0A1B] is both first and last, so it loses both
                // characters and gives 0A1B.
                if (index == 0)
                {
                    start = 1;
                    end--;
                }
                if (index == rows.Length - 1)
                {
                    end--;
                }

                // The second AsSpan argument is a length: for the first entry [0A1B, start 1 and
                // length 4 cover 0A1B; for the last entry 2C3D], start 0 and length 4 cover 2C3D.
                var stringSpan = stringValue.AsSpan(start, end);
                byteMatrix[index] = BinaryVector(stringSpan);
            }

            return byteMatrix;
        }

        /// <summary>
        /// Reads two hex digits per byte from left to right. An odd number of characters makes the
        /// last Slice throw, and an empty span gives an empty array.
        /// </summary>
        private static byte[] BinaryVector(ReadOnlySpan<char> stringSpan)
        {
            var byteArray = new List<byte>();
            for (var index = 0; index < stringSpan.Length; index += 2)
            {
                var value = byte.Parse(stringSpan.Slice(index, 2).ToString(), NumberStyles.HexNumber);
                byteArray.Add(value);
            }

            return byteArray.ToArray();
        }

        /// <summary>
        /// Parses a complex matrix such as [[[1,2],[3,4]],[[5,6]]]. Spaces are removed and rows are
        /// split on ]],[[ into [[[1,2],[3,4 and 5,6]]]. Each row is then read as a complex vector,
        /// giving rows {1+2i, 3+4i} and {5+6i}.
        /// </summary>
        private static object ConvertMatrixComplex(object value)
        {
            var splitString = value.ToString().Replace(" ", string.Empty).Split(paramSplitDoubleBrackets, StringSplitOptions.RemoveEmptyEntries);
            var outputArray = new Complex[splitString.Length][];
            for (var i = 0; i < splitString.Length; i++)
            {
                outputArray[i] = StringToComplexArray(splitString[i]);
            }

            return outputArray;
        }

        /// <summary>
        /// Splits [[1,2],[3,4]] on ],[ into [[1,2 and 3,4]], and StringToIntArray trims the
        /// leftover brackets, giving {1,2} and {3,4}. Elements may be hex, as in [[0x10,2]].
        /// </summary>
        private static object ConvertMatrixInt(object value)
        {
            var arrays = value.ToString().Replace(" ", string.Empty).Split(paramSplitBrackets, StringSplitOptions.RemoveEmptyEntries);
            var newArrays = new int[arrays.Length][];
            for (var i = 0; i < arrays.Length; i++)
            {
                newArrays[i] = StringToIntArray(arrays[i]);
            }

            return newArrays;
        }

        /// <summary>
        /// Same row splitting as ConvertMatrixInt, but each row goes through StringToDoubleArray,
        /// so [[1.5,2],[3,4]] gives {1.5,2} and {3,4}.
        /// </summary>
        private static object ConvertMatrixDouble(object value)
        {
            StringToDoubleArray(value.ToString().Replace(" ", string.Empty));
            var arrays = value.ToString().Replace(" ", string.Empty).Split(paramSplitBrackets, StringSplitOptions.RemoveEmptyEntries);
            var newArrays = new double[arrays.Length][];

            for (var i = 0; i < arrays.Length; i++)
            {
                newArrays[i] = StringToDoubleArray(arrays[i]);
            }

            return newArrays;
        }

        /// <summary>
        /// Reads complex numbers written as [re,im] pairs. All leading [ and trailing ] are
        /// trimmed, pairs are split on ],[ and each pair on a comma, so [1,2],[3,4] gives 1+2i and
        /// 3+4i. Numbers after the second in a pair are ignored, and a pair with only one number
        /// throws.
        /// </summary>
        private static Complex[] StringToComplexArray(string data)
        {
            var removeStartEndBracket = data.TrimStart('[').TrimEnd(']');
            var res = removeStartEndBracket
                .Split(paramSplitBrackets, StringSplitOptions.RemoveEmptyEntries)
                .Select(cv => cv.Split(',').Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray())
                .Select(ca => new Complex(ca[0], ca[1]))
                .ToArray();
            return res;
        }

        /// <summary>
        /// Removes every bracket anywhere in the text, not only at the ends, then drops empty
        /// entries, so [1,,2] gives {1, 2}.
        /// </summary>
        private static double[] StringToDoubleArray(string data)
        {
            var noBracketsString = data.Replace("[", string.Empty).Replace("]", string.Empty);
            var doubles = noBracketsString.Split(paramSplitComma, StringSplitOptions.RemoveEmptyEntries);
            var res = doubles.Select(s => Convert.ToDouble(s, CultureInfo.InvariantCulture)).ToArray();
            return res;
        }

        /// <summary>
        /// Only leading and trailing brackets are trimmed and empty entries are kept, unlike
        /// StringToDoubleArray. Each element may be decimal or 0x hex, so [0x10,-3] gives {16, -3}.
        /// </summary>
        private static int[] StringToIntArray(string data)
        {
            var removeBrackets = data.TrimStart('[').TrimEnd(']');
            var arrayStrings = removeBrackets.Split(',');
            var res = arrayStrings
                .Select(StringToIntAllowHexNumber)
                .ToArray();
            return res;
        }

        /// <summary>
        /// A 0x or 0X prefix selects base 16, otherwise base 10: 0xFF gives 255 and 42 gives 42.
        /// Base 16 reads the digits as a 32-bit pattern, so 0xFFFFFFFF gives -1.
        /// </summary>
        private static int StringToIntAllowHexNumber(string data)
        {
            return data.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(data, 16) : Convert.ToInt32(data, 10);
        }

        /// <summary>
        /// Same prefix rule for unsigned values: 0x10 gives 16 and 0xFFFFFFFF gives 4294967295.
        /// </summary>
        private static uint StringToUIntAllowHexNumber(string data)
        {
            return data.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt32(data, 16) : Convert.ToUInt32(data, 10);
        }
    }
}
