using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>Represents and identifier for a client</summary>
    /// <remarks>Clients are identified with an integer as in the NOAH database</remarks>
    public interface IClientId : IEquatable<IClientId>
    {
        /// <summary>
        /// This is the integer key of the client.
        /// </summary>
        int Id { get; }
    }
}
