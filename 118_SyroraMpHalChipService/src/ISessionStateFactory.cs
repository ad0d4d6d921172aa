/*
 * Builds a session state around an inner state for a participant.
 */
namespace Syrora.MpHal.ChipService;

internal interface ISessionStateFactory
{
    ISessionState Create(IMediumSession mediumSession, ISessionState innerSessionState, string participant);
}
