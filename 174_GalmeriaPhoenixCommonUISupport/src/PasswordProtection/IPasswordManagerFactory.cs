/*
 * Creates password managers; callers obtain an IPasswordManager through it.
 */
namespace Galmeria.Phoenix.CommonUI.Support.PasswordProtection
{
  public interface IPasswordManagerFactory
  {
    IPasswordManager CreatePasswordManager();
  }
}
