/*
 * Creates a medium session from an id and its session data.
 */
using Syrora.MpHal.ChipService.Queue;

namespace Syrora.MpHal.ChipService;

internal interface IMediumSessionFactory
{
    IMediumSession CreateSession(string sessionId, SessionData sessionData);
}
