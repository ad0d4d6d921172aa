/*
 * One asynchronous check of whether app rating may be requested, given loaded parameters.
 */
namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public interface IAppRatingCondition
{
    Task<bool> IsMet(AppRatingParameters parameters);
}
