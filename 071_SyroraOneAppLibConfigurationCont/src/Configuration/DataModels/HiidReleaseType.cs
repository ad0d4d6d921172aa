/*
 * Release stage of the app; Unknown is the zero default.
 */
namespace Syrora.OneApp.Lib.Configuration.Contracts.Configuration.DataModels;

public enum HiidReleaseType
{
    Unknown = 0,
    Development = 1,
    Beta = 2,
    Final = 3
}
