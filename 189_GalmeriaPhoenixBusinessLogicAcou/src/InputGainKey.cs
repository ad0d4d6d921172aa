/*
 * Identifies an input gain by a free-field angle and an optional microphone position, with
 * equality and hashing that let it serve as a dictionary key.
 */
using System;
using System.Globalization;
// using Galmeria.Phoenix.BusinessLogic.NfaAndRer;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    class InputGainKey : IEquatable<InputGainKey>
    {
        private readonly FreeFieldAngle angle;

        internal InputGainKey(FreeFieldAngle angle, MicrophonePosition? micPosition)
        {
            this.angle = angle;
            this.MicPosition = micPosition;
        }

        FreeFieldAngle Angle
        {
            get { return angle; }
        }

        MicrophonePosition? MicPosition { get; }

        public bool Equals(InputGainKey other)
        {
            if (other is null)
            {
                return false;
            }

            // Because && binds tighter than ||, the positions match when both are null or when the
            // other key's position equals this one's.
            var result = other.Angle.Equals(Angle) && 
                (MicPosition == null && other.MicPosition == null || other.MicPosition.Equals(MicPosition));
                
            return result;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as InputGainKey);
        }

        public override int GetHashCode()
        {
            // Equal keys produce the same text, so hashing that text gives them equal hash codes.
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            var angleAsString = Angle.ToString();
            // A missing position prints as "0", so an angle printing as 30 yields "30.0".
            var micPosAsString = MicPosition == null ? "0" : MicPosition.ToString();

            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", angleAsString, micPosAsString);
        }
    }
}
