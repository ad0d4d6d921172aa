/*
 * Contract for one activity log record: an action text stamped with creation date, client and
 * user, each held both as an identifier and as display text, plus an Id that has no setter.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Office.DataProvider
{
    public interface IActivityLogEntry
    {
        string Action { get; set; }
        int Id { get; }
        DateTime CreationDate { get; set; }
        IClientId ClientId { get; set; }
        string ClientNumber { get; set; }
        IUserId UserId { get; set; }
        string UserName { get; set; }
    }
}
