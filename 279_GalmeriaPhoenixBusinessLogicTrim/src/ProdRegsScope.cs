/*
 * Four ProdRegs scopes; General is member zero, so default(ProdRegsScope) is General.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
	public enum ProdRegsScope
	{
		General,
		Program,
		Binaural,
		Sideable,
	}
}
