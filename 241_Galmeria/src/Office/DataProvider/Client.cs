/*
 * Bundles the fitting session, instrument logging and in-situ RECD measurement helpers for one
 * client, each built once over the same data accessor and read-only client data. The getters
 * return these same instances on every call. Dispose cleans up only the fitting session, which
 * detaches it from the accessor's events.
 */
namespace Galmeria.Office.DataProvider
{
    internal sealed class Client : IClient
    {
        #region Attributes 
        #region Private Attributes

        private readonly IInstrumentLogging instrumentLogging;
        private readonly IFittingSession fittingSession;
        private readonly IInSituRECDMeasurementHistory inSituRECDMeasurementHistory;
        #endregion Private Attributes
        #endregion Attributes

        #region Constructors and Destructors

        #region Public Constructors and Destructors 

        public Client(IDataAccessor dataAccessor, IClientDataReadOnly clientDataReadOnly)
        {
            this.ClientData = clientDataReadOnly;
            this.instrumentLogging = new InstrumentLogging(dataAccessor, ClientData);
            this.fittingSession = new FittingSession(dataAccessor, ClientData);
            this.inSituRECDMeasurementHistory = new InSituRECDMeasurementHistory(dataAccessor, ClientData);
        }

        #endregion Public Constructors and Destructors 

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        #endregion Public Methods and Operators 

        public IClientDataReadOnly ClientData { get; internal set; }

        public IFittingSession GetActiveFittingSession()
        {
            return this.fittingSession;
        }

        public IInstrumentLogging GetInstrumentLogging()
        {
            return this.instrumentLogging;
        }

        public IInSituRECDMeasurementHistory GetInSituRECDMeasurementHistory()
        {
            return this.inSituRECDMeasurementHistory;
        }

        /// <summary>
        /// Without this call the fitting session stays subscribed to the accessor's events and
        /// keeps reacting to them.
        /// </summary>
        public void Dispose()
        {
            this.fittingSession.CleanUp();
        }
    }
}
