
/*
 * Maps a medium name string to the factory for its controllers.
 */
namespace Syrora.MpHal.MediumService.Common;

public interface IMediumControllerFactoryResolver
{
    IMediumControllerFactory Resolve(string mediumName);
}
