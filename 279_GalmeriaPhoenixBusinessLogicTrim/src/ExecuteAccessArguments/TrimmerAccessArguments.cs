/*
 * Supplies trimmer get-arguments, built once on first access, from the given locator, the system
 * prod regs and the parameter's instrument selection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ExecuteAccessArguments
{
	internal class TrimmerAccessArguments : ExecuteAccessArgumentsBase
	{
		private readonly Lazy<TrimmerGetArguments> getArguments;

		private readonly Sideable<InstrumentSelectionData> instrumentSelection;

		private readonly TrimmerLocator locator;

		protected override TrimmerLocator CreateLocator()
		{
			return locator;
		}

		/// <summary>
		/// Read-only values are deep-copied, but writable ones are not. An
		/// InvalidOperationException or NullReferenceException is logged as a warning, and the
		/// arguments are still built in finally with whichever lists were filled; other exceptions
		/// propagate.
		/// </summary>
		private TrimmerGetArguments CreateTrimmerGetArguments()
		{
			TrimmerGetArguments result = default(TrimmerGetArguments);
			// ToArray runs the read-only locator query once for both Any and SelectProdRegs; it
			// sits outside the try, so its exceptions are not caught.
			IEnumerable<HiProdRegsLocator> source = TrimmerDefinition.GetReadOnlyProdRegsLocators(Locator, systemProdReg).ToArray();
			List<ProdRegsValue> prodRegValues = new List<ProdRegsValue>();
			List<ProdRegsValue> readOnlyProdRegValues = new List<ProdRegsValue>();
			try
			{
				prodRegValues = ProdRegsUtil.SelectProdRegs(systemProdReg, TrimmerDefinition.GetProdRegsLocators(Locator, systemProdReg));
				if (source.Any())
				{
					readOnlyProdRegValues = ProdRegsUtil.SelectProdRegs(systemProdReg, source).Select((ProdRegsValue pr) => pr.DeepCopy()).ToList();
				}
			}
			catch (Exception e) when (e is InvalidOperationException || e is NullReferenceException)
			{
				this.Log().Warn(string.Format(CultureInfo.InvariantCulture, "We could not retrieve prod regs defined by the locator  {0}", Locator), e);
			}
			finally
			{
				result = new TrimmerGetArguments(TrimmerDefinition, systemProdReg, Locator, utilities, prodRegValues)
				{
					ReadOnlyProdRegs = readOnlyProdRegValues,
					InstrumentSelectionData = instrumentSelection
				};
			}
			return result;
		}

		public TrimmerAccessArguments(IConfigurationFacade config, TrimmerParameter parameter, ILogging logging, TrimmerLocator locator, ITrimmerUtilities utilities)
			: base(config, parameter, logging, utilities)
		{
			instrumentSelection = parameter.InstrumentSelection;
			// The prod-reg lookup is deferred until TrimmerGetArguments is first read, and Lazy's
			// default mode runs the factory only once even across threads.
			getArguments = new Lazy<TrimmerGetArguments>(CreateTrimmerGetArguments);
			this.locator = locator;
		}

		public TrimmerGetArguments TrimmerGetArguments => getArguments.Value;
	}
}
