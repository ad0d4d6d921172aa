using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>Represents and identifier for a user</summary>
    /// <remarks>User are identified with an integer as in the NOAH database</remarks>
    public interface IUserId : IEquatable<IUserId>
    {
        /// <summary>
        /// This is the integer key of the user.
        /// </summary>
        int Id { get; }
    }
}
