namespace Galmeria.Office.DataProvider
{
    /// <summary>Exposes interface to OS and/or NOAH Connect (NC) user concept</summary>
    public interface IUser
    {
        /// <summary>Unique identifier for this user</summary>
        IUserId UserId { get; }
        /// <summary>
        /// This is a free-text payload stored for the user.
        /// </summary>
        string Data { get; set; }

        string Name { get; }

        int ModuleId { get; }
    }
}
