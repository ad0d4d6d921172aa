/*
 * Extends the inherited diagnostics list with three device-specific tests, added only when that
 * list exists.
 */
namespace Galmeria.Cosmos
{
    public class LunaDiagnostics : OlympusDiagnostics
    {
        public LunaDiagnostics(LunaDevice device)
            : base(device)
        {
            if (tests != null)
            {
                tests.Add(new LunaJackToAuroraOBLERangeTest(device));
                tests.Add(new LunaMechanicsTest(device));
                tests.Add(new LunaAuroraMicToBTAudioTest(device));
            }
        }
    }
}
