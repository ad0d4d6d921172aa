namespace Galmeria.Genesis.SoftwareUpdater.VersionManager
{
    using System;

    /// <summary>
    /// Represents an update error eventargs class
    /// </summary>
    public class UpdateErrorEventArgs : EventArgs
    {
    }
}
