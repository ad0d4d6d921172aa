namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

    internal partial class ConnectManager
    {
        /// <summary>
        /// True when an instrument already detected on the medium has the serial number of an
        /// instrument selected in the session.
        /// </summary>
        private static bool IsAnySelectedInstrumentDetected(MediumConnectionSession mediumConnectionSession, SessionData sessionData)
        {
            var selectedSerials = sessionData?.InstrumentSelection?.AsEnumerable().Where(selection => selection != null).Select(selection => selection.SerialNumber).ToArray();
            if (selectedSerials == null || !selectedSerials.Any())
            {
                return false;
            }

            return mediumConnectionSession?.DetectedInstruments?.OfType<PhoenixCompleteInstrument>().Any(instrument => selectedSerials.Contains(instrument.Serial)) == true;
        }
    }
}
