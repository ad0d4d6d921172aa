/*
 * Supplies the parameter set consumed by the rating conditions.
 */
namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public interface IAppRatingParameterLoader
{
    Task<AppRatingParameters> LoadParameters();
}
