/*
 * Builds a medium session container from no arguments.
 */
namespace Syrora.MpHal.ChipService;

internal interface IMediumSessionContainerFactory
{
    IMediumSessionContainer Create();
}
