/*
 * Enums shared by the data provider for office and instrument sides, spectrum extension and
 * interpolation modes, and connection status.
 */
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// OfficeSide adds Both to the two sides InstrumentSide has; Left is 0 in each.
    /// </summary>
    public enum OfficeSide
    {
        Left = 0,
        Right,
        Both
    }

    public enum InstrumentSide
    {
        Left = 0,
        Right
    }

    public enum SpectrumExtendMode
    {
        None = 0,
        Extrapolate,
        Flat
    }

    public enum InterpolateType
    {
        Logarithmic = 0,
        Linear
    }

    /// <summary>
    /// ModuleNotConnect is 0, so a default status reads as not connected.
    /// </summary>
    public enum OasConnectionStatus
    {
        ModuleNotConnect = 0,
        ModuleConnected,
        InvalidConnectionKey,
        OtherModulesAlreadyRunning,
        ModuleNotRegistered,
        ModuleCategoryDoesNotExist,
        ModuleAlreadyRunning,
        NoNoahClientSelected,
        ConnectionFailed,
        DataProviderNotSupported,
        SqlServerTimeout,
        DatabaseDoesNotExist
    }
}
