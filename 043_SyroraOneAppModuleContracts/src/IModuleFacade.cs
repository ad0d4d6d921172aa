/*
 * Two start contracts, one parameterless and one taking a parameter; the generic interface does
 * not inherit the non-generic one.
 */
namespace Syrora.OneApp.Module.Contracts;

public interface IModuleFacade
{
  Task Start();
}

public interface IModuleFacade<in TParameters>
{
  Task Start(TParameters parameters);
}
