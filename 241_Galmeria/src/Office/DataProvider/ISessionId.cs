using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>Represents and identifier for a session</summary>
    /// <remarks>Sessions are identified with an integer as in the NOAH database</remarks>
    public interface ISessionId : IEquatable<ISessionId>
    {
        /// <summary>
        /// This is the integer key of the session.
        /// </summary>
        int Id { get; }
    }
}
