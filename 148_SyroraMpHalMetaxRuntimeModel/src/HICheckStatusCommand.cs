/*
 * Treats a check definition as a command whose VerifyResult compares one named result with the
 * check's expected value.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class HICheckStatusCommand : InternalHICommand, IHICheckStatusCommand
    {
        private readonly CommandCheckDefinition commandCheck;

        internal HICheckStatusCommand(CommandCheckDefinition commandCheck) : base(commandCheck.Definition)
        {
            this.commandCheck = commandCheck;
        }

        public bool VerifyResult()
        {
            if (commandCheck.Value is string)
            {
                return GetResult<string>(commandCheck.ParameterName).Equals(commandCheck.Value);
            }

            // Equals on boxed values also compares types, so an int result never equals a uint
            // expected value of the same number.
            return GetResult<object>(commandCheck.ParameterName).Equals(commandCheck.Value);
        }
    }
}
