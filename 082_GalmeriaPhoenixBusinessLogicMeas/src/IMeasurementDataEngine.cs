/*
 * Interface for reading per-side client RECD data from session data and for adding such data back
 * into a session.
 */
namespace Galmeria.Phoenix.BusinessLogic.MeasurementDataEngine
{
    public interface IMeasurementDataEngine
    {
        Sideable<ClientRECDData> GetClientRECDDataFromSessionData(SessionData sessionData);
        SetSessionDataResult AddClientRECDToSessionData(Sideable<ClientRECDData> data, SessionData sessionData);
    }
}
