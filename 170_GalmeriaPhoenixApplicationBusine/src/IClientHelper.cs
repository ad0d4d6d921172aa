/*
 * Declares internal profile update and change-lookup calls keyed by office client and session,
 * plus combinable change flags.
 */
using System;
using System.Collections.Concurrent;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    internal interface IClientHelper
    {
        BasicPersonalProfile UpdatePersonalProfile(OfficeClientId clientId, string sessionId);
        PersonalProfileChanges GetProfileChanges(OfficeClientId clientId, string sessionId);
    }

    /// <summary>
    /// Bit flags combine, e.g. Gender | Age gives 3.
    /// </summary>
    [Flags]
    public enum PersonalProfileChangesEnum
    {
        None = 0,
        Gender = 1,
        Age = 2
    }
}
