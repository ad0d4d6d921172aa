/*
 * Decides whether a demo instrument now belongs to a different user by checking its new serial
 * number against the serial numbers seen before.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    [Export(typeof(INewDemoUserDetector), IsSingleton = true)]
    internal class NewDemoUserDetector : INewDemoUserDetector
    {
        [ImportingConstructor]
        public NewDemoUserDetector()
        {
        }

        public bool HasUserChangedForDemoInstrument(DemoUserChangedInput input)
        {
            if (input is null) throw new ArgumentNullException(nameof(input));

            // Non-demo instruments never count as a user change.
            if (!input.IsDemoFlex) return false;

            // Missing history or a missing new serial is treated as a change.
            if (input.LastSerialNumbers is null || input.NewSerialNumber is null) return true;

            // A known serial, for example "A1" in ["A1", "B2"], means the user is unchanged.
            if (input.LastSerialNumbers.Any(sn => sn == input.NewSerialNumber)) return false;

            return true;
        }
    }
}
