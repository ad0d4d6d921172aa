/*
 * Describes named steps linked through NextStep, each writing to a TargetSlot and carrying
 * arguments; subclasses add an action name, a constant value or a source slot. Arguments evaluate
 * against a slot dictionary: constants return themselves, source arguments read a slot, and action
 * arguments evaluate their nested arguments and apply chooseInt or getBinaryLength.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal abstract class Step
    {
        public string Name { get; set; }

        public string NextStep { get; set; }

        public string TargetSlot { get; set; }

        public IEnumerable<IStepArgument> Arguments { get; set; }

        protected Step()
        {
            Arguments = Enumerable.Empty<IStepArgument>();
        }

        internal IEnumerable<object> GetArguments<T>(IReadOnlyDictionary<string, T> inputs)
        {
            // Lazy: each argument gets a new object-typed copy of the inputs, and the whole
            // sequence is re-evaluated on every enumeration.
            return Arguments.Select(a => a.GetValue(inputs.ToDictionary(item => item.Key, item => (object)item.Value)));
        }

    }
    internal class StepAction : Step
    {
        public string Action { get; set; }

        public override string ToString()
        {
            return Name + ", " + Action;
        }
    }

    internal class StepAssignValue : Step
    {
        public object Value { get; set; }

        public override string ToString()
        {
            return $"{Name}, {Value}";
        }
    }

    internal class StepAssignSource : Step
    {
        public string SourceSlot { get; set; }

        public override string ToString()
        {
            return Name + ", " + SourceSlot;
        }
    }

    internal class StepValueArgument : IStepArgument
    {
        public object Value { get; set; }

        public object GetValue(IDictionary<string, object> inputs)
        {
            return Value;
        }
    }

    internal class StepSourceArgument : IStepArgument
    {
        public string SourceSlot { get; set; }

        public object GetValue(IDictionary<string, object> inputs)
        {
            // A missing slot throws, while a slot that is present but null returns null.
            if (!inputs.TryGetValue(SourceSlot, out var obj))
            {
                throw new InvalidOperationException("Argument source does not exists");
            }
            return obj;
        }

        public override string ToString()
        {
            return SourceSlot;
        }
    }

    internal class StepActionArgument : IStepArgument
    {
        public string Action { get; set; }

        public IEnumerable<IStepArgument> Arguments { get; set; }

        public object GetValue(IDictionary<string, object> inputs)
        {
            var stack = new Stack<object>();
            // Pushing in reverse leaves the first argument on top, so the pops below read
            // arguments in declared order.
            foreach (var argument in Arguments.Reverse())
            {
                stack.Push(argument.GetValue(inputs));
            }

            switch (Action)
            {
                case "chooseInt":
                {
                    // Expects (condition, trueValue, falseValue); e.g. (true, 4, 8) gives 4. A
                    // non-bool first argument throws InvalidCastException.
                    var condition = (bool)stack.Pop();
                    var trueValue = stack.Pop();
                    var falseValue = stack.Pop();

                    return condition ? trueValue : falseValue;
                }
                case "getBinaryLength":
                {
                    var binaryArray = stack.Pop();
                    // Exact type check: only byte[] is accepted, and its length is returned.
                    if (binaryArray.GetType() == typeof(byte[]))
                    {
                        return ((byte[])binaryArray).Length;
                    }

                    throw new InvalidOperationException("Unsupported argument: " + binaryArray.GetType());
                }
                default:
                    throw new InvalidOperationException("Unsupported argument action: " + Action);
            }
        }
    }
}
