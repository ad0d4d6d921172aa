/*
 * Gives the localized display name of an instrument, from an instrument key or from family, style
 * and fitting level with optional locale.
 */
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
  public interface IInstrumentNameProvider
  {
    string GetLocalizedInstrumentName(InstrumentKey instrument, bool withDemoFlex = false);
    string GetLocalizedInstrumentName(string familyName, string style, string fittingLevel, string locale = null, bool useClientFormat = false);
  }
}
