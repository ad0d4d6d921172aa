namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;

    internal static class MediumConnectionSessionTransactionExtensions
    {
        /// <summary>
        /// Keeps a copy of the instruments just connected as the list the next auto-connect
        /// detection expects.
        /// </summary>
        public static void MakeConnectlistCopy(this IMediumConnectionSessionTransaction mcTx)
        {
            mcTx.Session.ExpectedInstrumentsForDetectionWithAutoConnect = mcTx.Session.DetectedInstruments?.Select(instrument => instrument.Copy()).ToArray();
        }
    }
}
