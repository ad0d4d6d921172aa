/*
 * Moves the tinnitus local volume-control enable setting between two sideable ProdRegs sets when
 * they keep that setting in different scopes. Each set's scope is found by checking for a
 * general-scope string entry. Only a move from program scope to general scope is carried out,
 * reading the value from program 1 of the source. The opposite direction throws.
 */
using System;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    /// <summary>
    /// Converts ProdRegs of a former version to a new version that is configured after current product specification or updates ProdRegs with missing data.
    /// </summary>
    [Export(typeof(IProdRegsConverter), IsSingleton = true)]
    internal class ProdRegsConverter : IProdRegsConverter
    {
        private readonly ILogger logger;

        [ImportingConstructor]
        public ProdRegsConverter(ILogger<ProdRegsConverter> logger = null)
        {
            this.logger = logger;
        }

        /// <inheritdoc />
        public bool TransferTinnitusVolumeControlState(Sideable<HIProdRegs> sourceProdRegs, Sideable<HIProdRegs> destinationProdRegs, StrictSide side)
        {
            // A set counts as general scope when it holds the LocalControl general string entry,
            // and as program scope otherwise.
            ProdRegsScope GetProdRegsScope(Sideable<HIProdRegs> prodRegs, StrictSide strictSide, string unitNameGeneralScope, string propertyNameGeneralScope) =>
                prodRegs.IsGeneralStringProdRegs(strictSide, unitNameGeneralScope, propertyNameGeneralScope) ? ProdRegsScope.General : ProdRegsScope.Program;

            ProdRegsScope sourceProdRegsScope = GetProdRegsScope(sourceProdRegs, side, "LocalControl", "LocalTinnitusVolumeControlEnable");
            ProdRegsScope destinationProdRegsScope = GetProdRegsScope(destinationProdRegs, side, "LocalControl", "LocalTinnitusVolumeControlEnable");
            // Equal scopes need no conversion, so false is returned and the destination is left
            // untouched.
            if (destinationProdRegsScope == sourceProdRegsScope)
            {
                return false;
            }

            /*
             * TinnitusVolumeControlState can only be transferred from program to general scope but not vice versa.
             */
            if (destinationProdRegsScope == ProdRegsScope.General)
            {
                // Only program 1 is read, so values in the source's other programs are not carried
                // over. The result is whatever SetGeneralStringProdRegs reports.
                string tinnitusVolumeControlState = sourceProdRegs.GetProgramStringProdRegs(side, ProgramId._1, "TinnitusLocalVolumeControl", "TinnitusLocalVolumeControlEnable");
                return destinationProdRegs.SetGeneralStringProdRegs(side, "LocalControl", "LocalTinnitusVolumeControlEnable", tinnitusVolumeControlState);
            }
            else
            {
                throw new ArgumentException("Conversion of TinnitusVolumeControlState from General to Program scope (downgrade) is not supported");
            }
        }

        private enum ProdRegsScope
        {
            General,
            Program
        }
    }
}
