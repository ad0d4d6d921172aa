/*
 * Looks up TransferFunction objects by name; TransferFunctionNames lists the names a provider can
 * supply.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;

internal interface ITransferFunctionProvider
{
	TransferFunction GetTransferFunction(string name);

	IEnumerable<string> TransferFunctionNames { get; }
}
