/*
 * Which audiogram is selected: the client's own or the in-situ one.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  public enum AudiogramSelection
  {
    Client,
    InSitu,
  }
}
