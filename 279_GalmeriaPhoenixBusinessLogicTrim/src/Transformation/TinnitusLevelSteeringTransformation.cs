/*
 * Exposes the level steering register as a string trimmer and writes changes back to it for every
 * applicable side. While the microphone input register reads "Off", the trimmer is shown read-only
 * and Execute ignores changes, so both methods read the microphone input first.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.BusinessLogic.TinnitusNames;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    class TinnitusLevelSteeringTransformation : ITrimmerTransformation
    {
        #region ITrimmerTransformation Members

        public string Name => "TinnitusLevelSteeringTransformation";
        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        #region Get

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var microphoneInput = arguments.GetProdRegsForApplicableSides<StringProdRegs>(MuteMicrophoneProdRegsName);
            var levelSteering = arguments.GetProdRegsForApplicableSides<StringProdRegs>(LevelSteeringTrimmerName);
            // GetUniqueValue reduces the per-side registers to one value, and "Off" here is the
            // SignalGeneratorOff string.
            var isTinnitusSetOff = microphoneInput.GetUniqueValue() == SignalGeneratorOff;
            var definition = arguments.CreateDefaultStringTrimmer(levelSteering.GetUniqueValue());
            // The or-assignment can only turn read-only on, so it keeps any read-only flag the
            // default trimmer already had.
            definition.TrimmerValue.IsReadOnly |= isTinnitusSetOff;
            return definition;
        }
        #endregion // Get

        #region Execute

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var microphoneInput = arguments.GetProdRegsForApplicableSides<StringProdRegs>(MuteMicrophoneProdRegsName);
            // Returning false without writing tells the caller that nothing changed, even though a
            // new value was requested.
            if (microphoneInput.GetUniqueValue() == SignalGeneratorOff)
            {
                return false;
            }
            // This is the same register GetTrimmer reads, since LevelSteeringProdRegsName and
            // LevelSteeringTrimmerName hold the same string.
            var prodRegsArray = arguments.GetProdRegsForApplicableSides<StringProdRegs>(LevelSteeringProdRegsName);
            var newValue = arguments.TrimmerChangeAction.Value;
            var hasChanged = false;
            // Writes each side separately and reports true if at least one side held a different
            // value, so repeating the same change returns false.
            foreach (var prodRegs in prodRegsArray)
            {
                if (prodRegs.Value != newValue)
                {
                    prodRegs.Value = newValue;
                    hasChanged = true;
                }
            }
            return hasChanged;
        }
        #endregion // Execute

        #endregion // ITrimmerTransformation Members
    }
}
