/*
 * Maps a mute microphone trimmer with values "On" and "Off" onto the microphone input registers of
 * all applicable sides. An input of "Off" means muted, and "Default" is written to unmute.
 * GetTrimmer shows "On" only when every side reads "Off". Execute moves sides to or from "Off" and
 * reports whether any register changed.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

using static Galmeria.Phoenix.BusinessLogic.TinnitusNames;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    class TinnitusMuteMicrophoneTransformation : ITrimmerTransformation
    {
        /// <summary>
        /// MicrophoneInputOff and TinnitusMuteMicrophoneOff hold the same string "Off", so the code
        /// also uses MicrophoneInputOff as the trimmer's off value.
        /// </summary>
        private const string MicrophoneInputOff = "Off";
        private const string MicrophoneInputOn = "Default";
        private const string TinnitusMuteMicrophoneOff = "Off";
        private const string TinnitusMuteMicrophoneOn = "On";

        #region ITrimmerTransformation Members

        public string Name => "TinnitusMuteMicrophoneTransformation";
        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        #region Get

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var prodRegsArray = arguments.GetProdRegsForApplicableSides<StringProdRegs>(MuteMicrophoneProdRegsName);
            // All returns true on an empty sequence, so having no applicable sides reads as muted.
            // A single side with any value other than "Off" makes the trimmer read "Off".
            var ans = prodRegsArray.All(p => p.Value == MicrophoneInputOff);

            return arguments.CreateDefaultStringTrimmer(ans ? TinnitusMuteMicrophoneOn : MicrophoneInputOff);
        }
        #endregion // Get

        #region Execute

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var prodRegsArray = arguments.GetProdRegsForApplicableSides<StringProdRegs>(MuteMicrophoneProdRegsName);
            var newValue = arguments.TrimmerChangeAction.Value;

            var hasChanged = false;
            // Muting overwrites whatever input value a side had, including values other than
            // "Default".
            if (newValue == TinnitusMuteMicrophoneOn)
            {
                foreach (var prodRegs in prodRegsArray)
                {
                    if (prodRegs.Value != MicrophoneInputOff)
                    {
                        hasChanged = true;
                        prodRegs.Value = MicrophoneInputOff;
                    }
                }
            }
            else if (newValue == MicrophoneInputOff)
            {
                // Set to On -> we want PRred microphone input formatted as Default
                foreach (var prodRegs in prodRegsArray)
                {
                    // Only modify if current value is "Off"
                    if (prodRegs.Value == MicrophoneInputOff)
                    {
                        // Sides whose input is not "Off" keep their value, so unmuting never
                        // replaces an existing input other than "Off".
                        hasChanged = true;
                        prodRegs.Value = MicrophoneInputOn;
                    }
                }
            }
            else
            {
                // Any value other than "On" or "Off" throws before any register is written.
                throw new ArgumentException("Unsupported Tinnitus Mute Microphone setting", nameof(arguments));
            }

            return hasChanged;
        }
        #endregion // Execute

        #endregion // ITrimmerTransformation Members
    }
}
